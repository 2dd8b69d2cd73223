using UnityEngine;

// This needs to be attached on the skins prefab the gooskins in order
public class SFSkins : MonoBehaviour {
    // Editor UnityObject
    [SerializeField]
    public SFGooSkin[] Skins;
}
