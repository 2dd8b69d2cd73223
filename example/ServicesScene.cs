/*
 * Builds the scene's service objects and a loading indicator whose canvas starts off. It also
 * builds a leaderboard canvas whose board, paging, entry template and friend rewards are wired in
 * LeaderBoards. A separate menu canvas holds the button that shows that board, passing it the
 * stored best time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static Blocks;

/// <summary>
/// The "main" scene's services: server params, social sign-in, crash reports, Facebook activation, the
/// loading indicator and the Facebook leaderboards screen with the menu button that opens it.
/// </summary>
public static class ServicesScene
{
    public static void Build()
    {
        new GameObject("ServerParams").AddComponent<SFServerParams>();
        new GameObject("SocialManager").AddComponent<SFSocialManager>();
        new GameObject("CrashReporter").AddComponent<SFCrashReporter>();
        new GameObject("FacebookTracker").AddComponent<SFFacebookTracker>();

        // The indicator's canvas starts disabled, so nothing is drawn until something enables it.
        var loading = new GameObject("LoadingIndicator").AddComponent<SFLoadingIndicator>();
        loading.TheCanvas = loading.gameObject.AddComponent<Canvas>();
        loading.TheCanvas.enabled = false;
        loading.Indicator = Add<Image>("Indicator", loading.transform);

        var board = LeaderBoards();
        // The menu button opens the board with the best time the game keeps (the one registration reports).
        var open = Add<Canvas>("LeaderBoardsMenu", null).transform;
        // BestTime is read at each click, not at build time. A null or empty value shows 0, "42.5"
        // shows 42.5, and a non-numeric string makes Convert.ToSingle throw.
        Btn("FacebookLeaderBoardsButton", open, () =>
        {
            var best = Soomla.KeyValueStorage.GetValue("BestTime");
            board.Show(string.IsNullOrEmpty(best) ? 0f : Convert.ToSingle(best));
        });
    }

    /// <summary>
    /// Returns the board with every button, text and image field assigned. The paging controls sit
    /// under Pages and the entry rows under the scroll content.
    /// </summary>
    private static SFLeaderBoards LeaderBoards()
    {
        var canvas = Add<Canvas>("LeaderBoards", null).transform;
        canvas.gameObject.AddComponent<Animator>();
        var board = canvas.gameObject.AddComponent<SFLeaderBoards>();
        board.AllButton = Btn("All", canvas, board.OnAllButtonClicked);
        board.FriendsButton = Btn("Friends", canvas, board.OnFriendsButtonClicked);
        board.RewardsButton = Btn("Rewards", canvas, board.OnRewardsButtonClicked);
        board.InviteFriendsButton = Btn("Invite", canvas, board.OnInviteButtonClicked);
        Btn("FacebookLogin", canvas, board.OnFacebookLoginButtonPressed);
        Btn("FacebookLogout", canvas, board.OnFacebookLogoutButtonPressed);
        Btn("Close", canvas, board.OnCloseButtonPressed);
        board.BestTimeText = Add<Text>("BestTime", canvas);
        board.RankText = Add<Text>("Rank", canvas);
        board.ProfileImage = Add<Image>("Profile", canvas);
        board.Separator = Add<Transform>("Separator", canvas);

        var pages = Add<RectTransform>("Pages", canvas);
        board.PageText = Add<Text>("Page", pages);
        board.NextButton = Btn("Next", pages, board.OnNextButtonClicked);
        board.PrevButton = Btn("Prev", pages, board.OnPrevButtonClicked);

        var scroll = Add<ScrollRect>("Scroll", canvas);
        scroll.content = Add<RectTransform>("Content", scroll.transform);
        // The single entry is a hidden template: it is deactivated after setup and handed to the
        // board, with white at 0.2 and 0.1 alpha as its two colours.
        var entry = Add<SFLeaderBoardEntry>("Entry", scroll.content);
        entry.gameObject.AddComponent<Animator>();
        entry.BackgroundImage = entry.gameObject.AddComponent<Image>();
        entry.RankText = Add<Text>("Rank", entry.transform);
        entry.FlagImage = Add<Image>("Flag", entry.transform);
        entry.ProfileImage = Add<Image>("Picture", entry.transform);
        entry.NameText = Add<Text>("Name", entry.transform);
        entry.ScoreText = Add<Text>("Score", entry.transform);
        entry.PrimaryColor = new Color(1f, 1f, 1f, 0.2f);
        entry.SecondaryColor = new Color(1f, 1f, 1f, 0.1f);
        entry.gameObject.SetActive(false);
        board.LeaderBoardEntryTemplate = entry;

        var rewards = Add<Transform>("Rewards", canvas);
        // One reward per friend threshold, named Reward2, Reward5 and Reward10, each with its own
        // counter text.
        foreach (var required in new[] { 2, 5, 10 })
        {
            var reward = Add<SFLeaderBoardFriendReward>("Reward" + required, rewards);
            reward.gameObject.AddComponent<Animator>();
            reward.RequiredFriendsCount = required;
            reward.FriendCounterText = Add<Text>("Count", reward.transform);
        }
        return board;
    }
}
