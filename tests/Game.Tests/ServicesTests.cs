/*
 * Drives the game's server, leaderboard, social sign-in, crash-report, rating and
 * Facebook-activation paths end to end. Each test launches the program, advances game time with
 * Program.Run, and then checks both the screens and the requests collected in GameServer.Requests.
 * GameServer settings, culture and system language are static and shared, so a test writes the
 * ones it needs inside the launch's setUp callback or just before the request that should see
 * them. Process-wide values are restored in finally blocks. Click raises a pointer click and then
 * runs long enough for the replies, animations and dialogs it starts to settle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soomla.Profile;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ServicesTests
{
    /// <summary>Starts the program (logo, then "main") against the stand-ins, set up first by the host.</summary>
    private static SFCyvaFenServer Launch(Action setUp = null)
    {
        // StartMain receives setUp so the server settings it writes are in place before
        // registration. Running 0.1 seconds is enough for the logo-to-main start and the
        // registration exchange that the tests read afterwards.
        Session.StartMain(setUp);
        Program.Run(0.1f);
        // The singleton is fetched after the run, so callers see whatever state registration left
        // on it.
        return SFCyvaFenServer.GetInstance();
    }

    /// <summary>
    /// Builds a one-field request body, by default the DeviceType payload that most requests in
    /// these tests send.
    /// </summary>
    private static JSONObject Body(string name = "DeviceType", string value = "Editor")
    {
        var body = new JSONObject();
        body.AddField(name, value);
        return body;
    }

    /// <summary>
    /// ToString gives JSON text, so string values come back quoted and the quotes are trimmed:
    /// "level-1" becomes level-1, while a number such as 5 stays 5.
    /// </summary>
    private static string Field(JSONObject obj, string name) { return obj.GetField(name).ToString().Trim('"'); }

    private static void Click(Selectable button)
    {
        // Executes the click handler directly on the button's object without any raycast, then
        // runs 0.3 seconds so the requests or dialogs it starts can finish.
        ExecuteEvents.Execute(button.gameObject, new PointerEventData(null), ExecuteEvents.pointerClickHandler);
        Program.Run(0.3f);
    }

    [Fact]
    public void RegistrationStoresTokenRoleAndOptionsAsServerParams()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // In this culture "1.5" would parse as a different number under culture-dependent rules,
        // so the OfferMultiplier assertion also checks that options are read the same way under
        // every culture.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE"); // a comma for decimals
        try
        {
            var server = Launch(() =>
            {
                GameServer.Options["VideoReward"] = "50";
                GameServer.Options["OfferMultiplier"] = "1.5";
                GameServer.Role = 2;
            });

            // Single also proves that registration was sent exactly once during the launch.
            var registration = GameServer.Requests.Single(r => r.Key == "registeruser").Value;
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, Field(registration, "DeviceId"));
            Assert.True(server.IsRegistrationCompleted());
            Assert.NotEmpty(server.AlphaMobileToken);
            Assert.Equal(2, server.Role);
            Assert.Equal(50, SFServerParams.GetInstance().VideoReward);
            // The option strings arrive typed: "50" becomes the int 50 and "1.5" the float 1.5.
            Assert.Equal(1.5f, SFServerParams.GetInstance().OfferMultiplier);
        }
        finally
        {
            // CurrentCulture is process-wide, so it is restored even when an assertion fails.
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void FailedConnectionTellsQueuedCallersOnceAndALaterRegistrationSendsOnlyNewRequestsAndServerParams()
    {
        // The URL points at a host that cannot be reached, so registration fails.
        var server = Launch(() => GameServer.Url = "http://offline.example/");
        var answers = new List<bool>();
        server.SendRequest("getrank", Body(), (ok, reply, bytes) => answers.Add(ok));
        Program.Run(0.1f);
        // A request queued behind the failed registration is answered once, with ok set to false.
        Assert.Equal(new[] { false }, answers);
        Assert.False(server.IsRegistrationCompleted());
        server.SendRequest("getrank", Body(), (ok, reply, bytes) => answers.Add(ok));
        Program.Run(0.1f);
        // A request made after the failure is also answered false, and registration still has not
        // completed.
        Assert.Equal(new[] { false, false }, answers);

        // The URL is restored and an option added before the next request, so a fresh registration
        // runs and reads the options as they are at that moment.
        GameServer.Url = SFCyvaFenServer.BaseUrl;
        GameServer.Options["VideoReward"] = "50";
        server.SendRequest("getrank", Body(), (ok, reply, bytes) => answers.Add(ok));
        Program.Run(0.1f);
        Assert.Equal(new[] { false, false, true }, answers);
        // Only the new registration and the third getrank reached the server; the two failed
        // getrank calls were never replayed.
        Assert.Equal(new[] { "registeruser", "getrank" }, GameServer.Requests.Select(r => r.Key));
        Assert.Equal(50, SFServerParams.GetInstance().VideoReward);
    }

    [Fact]
    public void RequestsCarryTheAuthTokenAndTheCountryComesFromTheLocationService()
    {
        var server = Launch(() => GameServer.Country = "DE");
        JSONObject answer = null;
        // The stand-in answers only with the AuthToken hashed from the salt it gave at registration.
        server.SendRequest("getrank", Body(), (ok, reply, bytes) => answer = reply);
        Program.Run(0.1f);
        Assert.Equal("1", Field(answer, "Rank"));
        // With GameServer.Country set in setUp, the country code is the one the location service
        // gave.
        Assert.Equal("DE", server.GetCountryCode());

        var language = Application.systemLanguage;
        try
        {
            GameServer.Country = null;
            Application.systemLanguage = SystemLanguage.French;
            // With no country available, the code shown here is derived from the system language,
            // so French yields FR.
            server.SendCountryRequest();
            Program.Run(0.1f);
            Assert.Equal("FR", server.GetCountryCode());
        }
        finally
        {
            Application.systemLanguage = language;
        }
    }

    [Fact]
    public void LeaderBoardsScreenPagesPlayersThenFriendsAfterFacebookSignIn()
    {
        // The server starts unreachable, so the board can show only locally stored values.
        var server = Launch(() => GameServer.Url = "http://offline.example/");
        FB.AddFriend("friend-1", "Ann", "Lee", "en_GB");
        Soomla.KeyValueStorage.SetValue("BestTime", "142.5");
        Soomla.KeyValueStorage.SetValue("Rank", "7");
        var open = GameObject.Find("FacebookLeaderBoardsButton").GetComponent<Button>();
        Click(open);
        var board = UnityEngine.Object.FindObjectOfType<SFLeaderBoards>();
        // Offline: the stored rank and the best time, no page.
        Assert.Equal(new[] { "142.5", "7", "" }, new[] { board.BestTimeText.text, board.RankText.text, board.PageText.text });

        GameServer.Url = SFCyvaFenServer.BaseUrl;
        // Posts 200 scores, from 10 up to 209, with the first belonging to the friend added above,
        // so the board spans two pages of 100 rows.
        for (var i = 0; i < 200; i++)
        {
            var score = Body("FacebookAppId", i == 0 ? "friend-1" : "player-" + i);
            score.AddField("FirstName", i == 0 ? "Ann" : "P" + i);
            score.AddField("LastName", i == 0 ? "Lee" : "");
            score.AddField("DeviceType", "Editor");
            score.AddField("Score", 10f + i);
            server.SendRequest("postscore", score, null);
        }
        // Reopened while the registration the scores started is awaited: no second one.
        Click(open);
        Assert.Single(GameServer.Requests, r => r.Key == "registeruser");
        // Lower scores rank higher, so 142.5 comes after the 133 scores from 10 to 142 and gets
        // rank 134. The board opens on page 2, where that rank falls, and that page's first row is
        // rank 101.
        Assert.Equal(new[] { "142.5", "134", "2/2", "101" }, new[] { board.BestTimeText.text, board.RankText.text, board.PageText.text, board.Entries[0].RankText.text });
        // Next is disabled on the last page.
        Assert.False(board.NextButton.interactable);
        Click(board.PrevButton);
        Assert.Equal("1/2", board.PageText.text);
        Assert.Equal(100, board.Entries.Count);
        var first = board.Entries[0];
        // The top row is the friend with score 10, and its score is shown with one decimal as
        // 10.0.
        Assert.Equal(new[] { "1", "Ann Lee", "10.0" }, new[] { first.RankText.text, first.NameText.text, first.ScoreText.text });
        // That row's player was added with a locale, and a flag sprite is shown for it.
        Assert.True(first.FlagImage.gameObject.activeSelf && first.FlagImage.sprite != null);
        Assert.NotNull(first.ProfileImage.sprite);
        Click(open); // reopened: the page stays that of the rows shown
        Click(board.NextButton);
        Assert.Equal("2/2", board.PageText.text);

        // Opening Friends posts the local best time under the signed-in user's id.
        Click(board.FriendsButton);
        var posted = GameServer.Requests.Last(r => r.Key == "postscore").Value;
        Assert.Equal(new[] { "local-user", "142.5" }, new[] { Field(posted, "FacebookAppId"), Field(posted, "Score") });
        Assert.NotNull(board.ProfileImage.sprite);
        // The local player has an empty last name, so joining first and last names leaves a
        // trailing space.
        Assert.Equal(new[] { "Ann Lee", "Player " }, board.Entries.Select(e => e.NameText.text));

        Click(board.RewardsButton);
        Assert.Empty(board.Entries);
        // With one friend, each reward counter reads 1 against its goal of 2, 5 or 10.
        Assert.Equal(new[] { "1/2", "1/5", "1/10" }, board.GetComponentsInChildren<SFLeaderBoardFriendReward>().Select(r => r.FriendCounterText.text));

        var box = UnityEngine.Object.FindObjectOfType<SFEditorMessageBox>();
        Click(board.transform.Find("FacebookLogout").GetComponent<Button>());
        // Logout asks for confirmation first, and Cancel keeps the session signed in.
        Assert.Equal("Are you sure you want to logout from facebook?", box.MessageText.text);
        Click(box.CancelButton);
        Assert.True(SFSocialManager.IsLoggedInFacebook());
        Click(board.transform.Find("FacebookLogout").GetComponent<Button>());
        Click(box.OkButton);
        // OK signs out and also hides the personal panel.
        Assert.False(SFSocialManager.IsLoggedInFacebook() || board.GetComponent<Animator>().GetBool("PersonalVisible"));
    }

    [Fact]
    public void SocialSignInBlocksInputKeepsProfileReplaysQueuedPostsAndLogsOut()
    {
        Launch();
        var social = UnityEngine.Object.FindObjectOfType<SFSocialManager>();
        var button = GameObject.Find("FacebookLeaderBoardsButton").GetComponent<Button>();
        var blocked = new List<bool>();
        var posted = new List<SocialActionType>();
        // Records whether the leaderboard button was blocked at the moment sign-in started.
        ProfileEvents.OnLoginStarted += (provider, autoLogin, payload) => blocked.Add(!button.IsInteractable());
        ProfileEvents.OnSocialActionFinished += (provider, action, payload) => posted.Add(action);

        // Posting while signed out starts a sign-in, which blocks input, and then publishes the
        // story.
        social.PostStory(Provider.FACEBOOK, "I did it", "name", "caption", "description", "link", "picture", null);
        Assert.Equal(new[] { true }, blocked);
        Assert.Equal(new[] { SocialActionType.UPDATE_STORY }, posted);
        Assert.True(button.IsInteractable());
        Assert.Equal("Player", social.GetUserProfile(Provider.FACEBOOK).FirstName);
        // The signed-in Facebook id is stored under LastFacebookId.
        Assert.Equal("local-user", Soomla.KeyValueStorage.GetValue("LastFacebookId"));

        social.Logout(Provider.FACEBOOK);
        // Logging out clears the cached profile.
        Assert.Null(social.GetUserProfile(Provider.FACEBOOK));
        Assert.False(SFSocialManager.IsLoggedInFacebook());
        social.PostImage(Provider.FACEBOOK, "look", "shot.png", new Texture2D(2, 2, TextureFormat.ARGB32, false), "", null);
        Assert.Equal(new[] { SocialActionType.UPDATE_STORY, SocialActionType.UPLOAD_IMAGE }, posted);
        // An image post made after logout still completes, and input ends up unblocked.
        Assert.True(button.IsInteractable());

        // The same post is repeated in the player level, where the HUD has its own CanvasGroup.
        Application.LoadLevel(LevelScene.PlayerLevel);
        Program.Run(0.1f);
        var hud = UnityEngine.Object.FindObjectOfType<SFHUD>().GetComponent<CanvasGroup>();
        social.PostStory(Provider.FACEBOOK, "I did it", "name", "caption", "description", "link", "picture", null);
        Engine.Step();
        Assert.True(hud); // the HUD's own group outlives the unblocking
    }

    private class Faulty : MonoBehaviour
    {
        /// <summary>
        /// Throws on the component's first frame, so the engine logs an exception.
        /// </summary>
        private void Start() { throw new InvalidOperationException("boom"); }
    }

    [Fact]
    public void ExceptionLoggedByTheEngineIsSentOnceAsCrashReport()
    {
        Launch();
        new GameObject("Faulty").AddComponent<Faulty>();
        Program.Run(0.1f);
        // Only one report is recorded even though several frames run after the throw, and its
        // Condition reads "Type: message".
        var reports = GameServer.Requests.Where(r => r.Key == "crashreport").Select(r => Field(r.Value, "Condition"));
        Assert.Equal(new[] { "InvalidOperationException: boom" }, reports);
    }

    [Fact]
    public void RateDialogSendsStarsAndSkullsAndShowsTheReply()
    {
        // The editor scene is loaded directly, without the logo-to-main launch.
        Session.Fresh();
        Scenes.Register();
        Application.LoadLevel("editor");
        Program.Run(0.1f);
        var dialog = UnityEngine.Object.FindObjectOfType<SFRateDialog>();
        // As the lobby's Rate button does for the selected level.
        dialog.Show(new SFEditorLevelInfo { Id = "level-1", Name = "Cave", AuthorName = "Ann" });
        // The toggles are zero-based, so star index 4 sends Rating 5 and skull index 1 sends
        // Difficulty 2.
        Click(dialog.StarToggles[4].GetComponent<Toggle>());
        Click(dialog.SkullToggles[1].GetComponent<Toggle>());
        Click(dialog.MainCanvas.transform.Find("Ok").GetComponent<Button>());

        var rate = GameServer.Requests.Single(r => r.Key == "goolevelrate").Value;
        Assert.Equal(new[] { "level-1", "5", "2" }, new[] { Field(rate, "LevelId"), Field(rate, "Rating"), Field(rate, "Difficulty") });
        // The reply message quotes the rated level's name.
        Assert.Equal("Thanks for rating 'Cave'", UnityEngine.Object.FindObjectOfType<SFEditorMessageBox>().MessageText.text);
    }

    [Fact]
    public void FacebookAppIsActivatedAtStartAndOnResume()
    {
        Launch();
        // Starting the program activates the app once.
        Assert.Equal(1, FB.Activations);
        var tracker = UnityEngine.Object.FindObjectOfType<SFFacebookTracker>();
        tracker.SendMessage("OnApplicationPause", true);
        // Pausing does not activate the app again; only resuming does.
        Assert.Equal(1, FB.Activations);
        tracker.SendMessage("OnApplicationPause", false);
        Assert.Equal(2, FB.Activations);

        Application.LoadLevel("main");
        Program.Run(0.1f);
        // Reloading main does not activate the app a further time.
        Assert.Equal(2, FB.Activations);
    }
}
