using Soomla.Profile;

/// <summary>
/// A story to post to a provider's feed.
/// </summary>
public class SFSocialStory
{
    public Provider Provider;
    public string Message;
    public string Name;
    public string Caption;
    public string Description;
    public string Link;
    public string PictureUrl;
    public Reward StoryReward;
}
