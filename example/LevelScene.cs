/// <summary>
/// A level scene: the goo with its camera, HUD and input, then the level's objects.
/// </summary>
public static class LevelScene
{
    public static void Build(int level)
    {
        LevelObjects.Build(level);
    }
}
