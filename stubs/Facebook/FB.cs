// Stand-in for the Facebook Unity SDK (v6: global FB, FBResult, Facebook.HttpMethod): Init answers at once, app events go nowhere, Graph queries answer offline with no data.
using System.Collections.Generic;
using Facebook;

namespace Facebook
{
    public enum HttpMethod { GET, POST, DELETE }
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
    public static bool IsInitialized { get; private set; }

    public static void Init(InitDelegate onInitComplete)
    {
        IsInitialized = true;
        if (onInitComplete != null) onInitComplete();
    }

    public static void ActivateApp() { }

    /// <summary>Answers at once: the local user's friend lists are empty ({"data":[]}); any other query (e.g. a picture) has no data ("{}").</summary>
    public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
    {
        string path = query.Split('?')[0];
        string text = path == "/me/friends" || path == "/me/invitable_friends" ? "{\"data\":[]}" : "{}";
        if (callback != null) callback(new FBResult(text, null));
    }
}
