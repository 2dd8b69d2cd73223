/// <summary>
/// The "editor" scene: the level editor's lobby, editor, gizmos, prefab space and dialogs.
/// </summary>
public static class EditorScene
{
    public static void Build()
    {
    }
}
