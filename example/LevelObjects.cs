/// <summary>
/// The things in a level: enemies, traps, platforms, collectibles, checkpoints and its end.
/// </summary>
public static class LevelObjects
{
    public static void Build(int level)
    {
    }
}
