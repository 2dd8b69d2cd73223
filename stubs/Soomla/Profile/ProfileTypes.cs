// Stand-in for Soomla.Profile's Provider, SocialActionType, UserProfile and Reward: plain values describing the fixed local user.
namespace Soomla.Profile
{
    public enum Provider { FACEBOOK, TWITTER, GOOGLE }

    public enum SocialActionType { UPDATE_STORY, UPLOAD_IMAGE }

    public class UserProfile
    {
        public Provider Provider { get; private set; }
        public string ProfileId { get; private set; }
        public string FirstName { get; private set; }
        public string LastName { get; private set; }

        public UserProfile(Provider provider, string profileId, string firstName, string lastName)
        {
            Provider = provider;
            ProfileId = profileId;
            FirstName = firstName;
            LastName = lastName;
        }
    }

    /// <summary>What a social action may grant; the game passes none.</summary>
    public class Reward
    {
    }
}
