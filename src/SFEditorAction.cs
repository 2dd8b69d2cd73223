/*
 * Describes one editor command: a display name, a callback, and an optional key with Shift/Ctrl
 * modifiers.
 */
using UnityEngine;
using UnityEngine.Events;

public class SFEditorAction {
    public string       Name        = null;
    public UnityAction  OnExecute   = null;
    public KeyCode      Code        = KeyCode.None;
    public bool         Shift       = false;
    public bool         Ctrl        = false;
}
