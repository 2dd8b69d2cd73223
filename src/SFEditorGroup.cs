using UnityEngine;

/// <summary>
/// Marks a level object as a group: the editor objects under it are its members. They move with it, are
/// saved inside it, and its edit action lets the editor pick them one by one.
/// </summary>
public class SFEditorGroup : MonoBehaviour
{
}
