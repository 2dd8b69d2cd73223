/*
 * Inspector entry for one navigable item: its label, wrapper type, target object and initial
 * interactable state.
 */
using UnityEngine;

[System.Serializable]
public class SFSelectableConfig
{
    [SerializeField]
    public string Name;

    [SerializeField]
    public SFSelectableObjectType Type;

    [SerializeField]
    public GameObject Object;

    [SerializeField]
    public bool Interactable = true;

}
