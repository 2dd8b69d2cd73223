using Soomla.Profile;

/// <summary>
/// Login state of one social provider, with the story or photo waiting for its login.
/// </summary>
public class SFProviderState
{
    public Provider Provider;
    public bool LoggedIn;
    public UserProfile Profile;
    public SFSocialStory CachedStory;
    public SFSocialPhoto CachedPhoto;
}
