// Stand-in for the Facebook Unity SDK (v6: global FB, FBResult, Facebook.HttpMethod): Init answers at once, app activations are counted, Graph queries answer at once as the local user ("local-user") with the friends the host added; pictures are small images answered in-process.
using System.Collections.Generic;
using System.Linq;
using Facebook;

namespace Facebook
{
    public enum HttpMethod { GET }
}

public delegate void InitDelegate();

public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
    internal FBResult(string text, string error)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; private set; }
    public string Error { get; private set; }
}

public static class FB
{
    private const string PictureUrl = "http://graph.facebook.example/picture/";
    private static readonly List<string[]> _friends = new List<string[]>();

    public static bool IsInitialized { get; private set; }

    /// <summary>Host reader (not the SDK): how many times the app reported its activation.</summary>
    public static int Activations { get; private set; }

    /// <summary>Host setter (not the SDK): a friend of the local user, listed by /me/friends.</summary>
    public static void AddFriend(string id, string firstName, string lastName, string locale)
    {
        _friends.Add(new[] { id, firstName, lastName, locale });
    }

    public static void Init(InitDelegate onInitComplete)
    {
        IsInitialized = true;
        if (onInitComplete != null) onInitComplete();
    }

    public static void ActivateApp() { Activations++; }

    /// <summary>Answers at once: /me/friends lists the added friends, /me/invitable_friends nobody, /{id}/picture a picture url; other queries have no data ("{}").</summary>
    public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
    {
        string path = query.Split('?')[0];
        string text = path == "/me/friends" ? "{\"data\":[" + string.Join(",", _friends.Select(f => "{\"id\":\"" + f[0] + "\",\"first_name\":\"" + f[1]
                + "\",\"last_name\":\"" + f[2] + "\",\"locale\":\"" + f[3] + "\",\"picture\":{\"data\":{\"url\":\"" + PictureUrl + f[0] + "\"}}}")) + "]}"
            : path == "/me/invitable_friends" ? "{\"data\":[]}"
            : path.EndsWith("/picture") ? "{\"data\":{\"url\":\"" + PictureUrl + path.Split('/')[1] + "\"}}" : "{}";
        if (callback != null) callback(new FBResult(text, null));
    }

    /// <summary>The bytes of a picture url given out above (a 64x64 image), else null.</summary>
    internal static byte[] Picture(string url)
    {
        return url != null && url.StartsWith(PictureUrl) ? GameServer.Png(64, 64) : null;
    }

    /// <summary>For Engine.Reset: not initialised, no activations, no friends.</summary>
    internal static void Reset()
    {
        IsInitialized = false;
        Activations = 0;
        _friends.Clear();
    }
}
