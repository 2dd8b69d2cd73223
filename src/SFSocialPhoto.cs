using Soomla.Profile;
using UnityEngine;

/// <summary>
/// An image to upload to a provider.
/// </summary>
public class SFSocialPhoto
{
    public Provider Provider;
    public string Message;
    public string FileName;
    public Texture2D Texture;
    public string Payload;
    public Reward PhotoReward;
}
