/*
 * Describes one editable value for the editor: internal and display names, a value type, and
 * getter and setter delegates that pass the value boxed as object. It also holds an optional
 * GameObject check and a float range that defaults to 0–5.
 */
using UnityEngine;
using UnityEngine.Events;

public enum SFEditorVariableType {
    Float,
    Int,
    Bool,
    Reference,
    Color,
    Rectangle,
}

public class SFEditorVariable {
    public delegate object DelegateGetValue();
    public delegate bool DelegateIsValidReference(GameObject go);

    public string           InternalName            = null;
    public string           Name                    = null;
    public SFEditorVariableType      Type            = SFEditorVariableType.Float;
    /// <summary>
    /// Receives the new value boxed, so the caller must pass the type matching Type.
    /// </summary>
    public UnityAction<object> SetValueMethod       = null;
    public DelegateGetValue GetValueMethod          = null;
    public DelegateIsValidReference IsValidReferenceMethod  = null;
    public float            MinValue                = 0f;
    public float            MaxValue                = 5f;
}
