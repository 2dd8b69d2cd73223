/*
 * Holds mobile and PC shader arrays, exception materials, prefab and layer name constants, and
 * static fields for one replacer instance, a material list, the chosen build type and a layer
 * index.
 */
using UnityEngine;
using System.Collections.Generic;

public class SFMaterialsShaderReplacer : MonoBehaviour {

	public enum BuiltType
	{
		Mobile,
		PC
	};

	public Shader[] MobileShaders;
	public Shader[] PCShaders;
	public Material[] Exceptions;

	const string ShadersPrefab = "MaterialShaders.prefab";
	const string GooGamePrefab = "GooGame.prefab";
	const string NoBlurEffectsLayer = "NoBlurEffects";

	static SFMaterialsShaderReplacer _replacer = null;
	static List<Material> _materials = new List<Material>();
	static BuiltType _builtType = BuiltType.Mobile;
	static int _noBlurEffectsLayer;

}
