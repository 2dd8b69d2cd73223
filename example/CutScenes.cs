/// <summary>
/// The cut scenes: the intro, the credits and the endings.
/// </summary>
public static class CutScenes
{
    public static void BuildIntro()
    {
    }

    public static void BuildCredits()
    {
    }
}
