/*
 * Drives a leaderboard panel. Show stores a best score and asks RequestRank for the player's rank,
 * which waits for server registration and falls back to stored values on failure; after a short
 * timer OnShowCompleted picks the page holding that rank, may post the score, and loads that page.
 * RequestPage and the Friends tab both turn server JSON into SFLeaderBoardEntryData and swap the
 * rows in Entries by clearing and re-cloning a template. The All, Friends and Rewards tabs switch
 * the view by changing label alpha and the visibility of the invite button, paging controls and
 * separator. The Friends tab stores a friend count that the Rewards tab later reads. Rank,
 * InLeaderBoards, _bestScore and _currentPage are shared between these asynchronous callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Expects an Animator with the bools Visible and PersonalVisible on the same object and a
/// ScrollRect among its children; Start looks both up.
/// </summary>
public class SFLeaderBoards : MonoBehaviour
{
    /// <summary>
    /// Hidden in Start and cloned once per row; clones are parented to the template's own parent so
    /// they lay out beside it.
    /// </summary>
    public SFLeaderBoardEntry LeaderBoardEntryTemplate;
    public SFLeaderBoardFriendReward RewardTemplate;
    public Text BestTimeText;
    public Button AllButton;
    public Button FriendsButton;
    public Button RewardsButton;
    public Transform Separator;
    public Text RankText;
    public Text PageText;
    public Button NextButton;
    public Button PrevButton;
    /// <summary>
    /// Rank from the last getrank reply, or from storage after a failure; -1 when nothing was
    /// stored. Only a value above zero selects the page in OnShowCompleted and allows posting the
    /// score.
    /// </summary>
    [HideInInspector]
    public int Rank;
    /// <summary>
    /// Total entry count from getrank, persisted alongside Rank; -1 when unknown.
    /// </summary>
    [HideInInspector]
    public int TotalCount;
    /// <summary>
    /// Set from getrank and set true when postscore succeeds; while false, a positive Rank leads to
    /// a score post.
    /// </summary>
    [HideInInspector]
    public bool InLeaderBoards;

    /// <summary>
    /// Sent with every server request; Start replaces this with Web, or Editor in debug builds.
    /// </summary>
    [HideInInspector]
    public string DeviceType = "Editor";

    /// <summary>
    /// Row objects currently on screen; ClearLeaderBoardEntries destroys them before each new list
    /// is shown.
    /// </summary>
    public List<SFLeaderBoardEntry> Entries = new List<SFLeaderBoardEntry>();
    Animator _animator;
    /// <summary>
    /// Zero-based page of 100 entries, shared by the paging buttons, the All tab and
    /// OnShowCompleted.
    /// </summary>
    int _currentPage;
    SFSocialManager _socialManager;
    ScrollRect _scrollRect;
    SFLoadingIndicator _loadingIndicator;
    /// <summary>
    /// Score sent by PostScore and getrank and shown in BestTimeText.
    /// </summary>
    float _bestScore;
    /// <summary>
    /// Cleared once OnShowCompleted has loaded a page, so later shows keep the displayed page.
    /// </summary>
    bool _firstTime = true;
    public Image ProfileImage;
    Sprite _profileImageSprite;
    /// <summary>
    /// Holds whatever ProfileImage showed before the downloaded picture replaced it; logout puts it
    /// back.
    /// </summary>
    Sprite _unknownProfileSprite;

    public UnityAction<string, UnityAction<bool>> ShowMessageCallback;
    public Button InviteFriendsButton;
    /// <summary>
    /// Makes UpdateFacebookInfo do its work once per login; logout clears it.
    /// </summary>
    private bool _updatedFacebookInfo;

    /// <summary>
    /// Resolves the scene objects the handlers below use, so it must run before any of them.
    /// </summary>
    void Start()
    {
        LeaderBoardEntryTemplate.gameObject.SetActive(false);
        _loadingIndicator = FindObjectOfType<SFLoadingIndicator>();

        // Debug builds report Editor instead of Web.
        DeviceType = "Web";

        if (Debug.isDebugBuild)
        {
            DeviceType = "Editor";
        }

        _socialManager = FindObjectOfType<SFSocialManager>();
        _animator = GetComponent<Animator>();
        _scrollRect = GetComponentInChildren<ScrollRect>();
        // The message box is looked up at each call, not cached; the answer callback receives the
        // user's choice.
        ShowMessageCallback = (message, answer) => FindObjectOfType<SFEditorMessageBox>().ShowMessage(message, answer, true);
        // The invite button appears only on the Friends and Rewards tabs.
        InviteFriendsButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Logs in if needed; a failed or declined login leaves the panel unchanged.
    /// </summary>
    public void OnFacebookLoginButtonPressed()
    {
        _socialManager.EnsureLoggedIn(Soomla.Profile.Provider.FACEBOOK, (bool res) =>
        {
             if (!res)
                 return;

            UpdateFacebookInfo();
        });
        
    }

    public void OnFacebookLogoutButtonPressed()
    {
        // The callback's bool is the user's answer.
        ShowMessageCallback("Are you sure you want to logout from facebook?", (bool res) =>
        {
            if (!res)
                return;
            _socialManager.Logout(Soomla.Profile.Provider.FACEBOOK);
            // Clearing the flag lets the next login post the score and fetch the picture again.
            _updatedFacebookInfo = false;
            _animator.SetBool("PersonalVisible", false);
            ProfileImage.sprite = _unknownProfileSprite;
        });
    }

    /// <summary>
    /// Its rank callback ignores its arguments and only schedules OnShowCompleted, which then reads
    /// the Rank and InLeaderBoards fields.
    /// </summary>
    public void Show(float score)
    {
        _bestScore = score;
        _animator.SetBool("Visible", true);

        // Page loading waits for the player's rank with that score, then is deferred by 0.2 seconds.
        RequestRank(score, (bool res, int rank, int totalCount, bool inLeaderBoards) => SFTimerManager.GetInstance().AddTimer(0.2f, OnShowCompleted));
    }

    public void OnShowCompleted()
    {
        // The rank chooses the page only when that page is loaded: on the first Show that finds the
        // registration completed. Later shows keep the page of the rows already displayed.
        var loadPage = _firstTime && SFCyvaFenServer.GetInstance().IsRegistrationCompleted();
        if (Rank > 0 && loadPage)
        {
            // Example: ranks 1 to 100 give page 0, and rank 250 gives 249 / 100 = page 2.
            _currentPage = (Rank - 1) / 100;
        }

        // Only that Show posts the score and loads a page.
        if (loadPage)
        {
            var fbProfile = _socialManager.GetUserProfile(Soomla.Profile.Provider.FACEBOOK);
            // Posts only for a logged-in player whom the server did not report as listed.
            if (fbProfile != null && !InLeaderBoards && Rank > 0)
            {
                PostScore(fbProfile);
            }
            RequestPage(_currentPage);
            _firstTime = false;
        }

        // Shows -1 when getrank failed and no rank was stored.
        RankText.text = "" + Rank;
        // F1 keeps one decimal, so 12.345 shows as 12.3.
        BestTimeText.text = String.Format("{0:F1}", _bestScore);
        // Called on every Show, but it does its work only once per login.
        UpdateFacebookInfo();
    }

    /// <summary>
    /// Returns early without a Facebook profile or once it has already run; otherwise it shows the
    /// personal panel, posts the score and fetches a 64x64 profile picture.
    /// </summary>
    public void UpdateFacebookInfo()
    {
        var fbProfile = _socialManager.GetUserProfile(Soomla.Profile.Provider.FACEBOOK);
        if (fbProfile == null)
            return;

        if (_updatedFacebookInfo)
            return;

        if (!InLeaderBoards && Rank > 0)
        {
            PostScore(fbProfile);
        }

        // The flag is set before the asynchronous requests, so calls made while they are pending
        // return at the check above.
        _updatedFacebookInfo = true;

        _animator.SetBool("PersonalVisible", true);
        PostScore(fbProfile);

        // get profile image
        FB.API("/" + fbProfile.ProfileId + "/picture?width=64&height=64&redirect=false", Facebook.HttpMethod.GET, (FBResult res) =>
        {
            // The request passes redirect=false, so the reply is JSON whose data.url holds the
            // picture address; if the field is missing, the current sprite stays.
            var jsonObj = new JSONObject(res.Text);
            if (jsonObj["data"] != null && jsonObj["data"]["url"] != null)
            {
                // A new GameObject hosts an SFWebImageLoader given that URL; its handler receives
                // the texture.
                var webImage = new GameObject();
                var loader = webImage.AddComponent<SFWebImageLoader>();
                loader.ImageUrl = jsonObj["data"]["url"].str;
                loader.WebImageLoadedHandler = (Texture2D texture) =>
                {
                    // The current sprite is saved first so logout can restore it; the new sprite
                    // covers the whole texture with its pivot at the bottom-left.
                    _unknownProfileSprite = ProfileImage.sprite;
                    ProfileImage.sprite = Sprite.Create(
                        texture,
                        new Rect(0, 0, texture.width, texture.height),
                        new Vector2(0, 0));
                };
            }
        });
        
    }

    public void OnCloseButtonPressed()
    {
        _animator.SetBool("Visible", false);
    }

    /// <summary>
    /// Paging buttons stay disabled until a reply arrives; on failure they remain disabled and the
    /// old rows stay on screen.
    /// </summary>
    void RequestPage(int pageIndex)
    {
        NextButton.interactable = false;
        PrevButton.interactable = false;
        Separator.gameObject.SetActive(false);

        var jsonObj = new JSONObject();
        jsonObj.AddField("DeviceType", DeviceType);
        jsonObj.AddField("Page", pageIndex);

        _loadingIndicator.Enable(true);
        SFCyvaFenServer.GetInstance().SendRequest("getleaderboards", jsonObj, (bool res, JSONObject resObj, byte[] data) =>
        {
            _loadingIndicator.Enable(false);
            if (!res)
            {
                SFDebug.LogError("getleaderboards request failed");
                return;
            }

            var entriesResponse = resObj.GetField("Entries");

            int totalCount = 0;
            resObj.GetField(ref totalCount, "Count");
            // Example: Count 250 gives 249 / 100 + 1 = 3 pages; Count 0 gives -1 / 100 + 1 = 1,
            // because integer division truncates toward zero.
            int numOfpages = (totalCount - 1) / 100 + 1;
            var leaderBoardEntryDatas = new List<SFLeaderBoardEntryData>();
            // create the leaderboard ui caells
            for (int i = 0; i < entriesResponse.Count; i++)
            {
                var entryData = LeaderBoardEntryJsonToData(entriesResponse[i]);
                // Ranks are global: the first row of page 2 gets 0 + 1 + 200 = 201.
                entryData.Rank = i + 1 + pageIndex * 100;
                leaderBoardEntryDatas.Add(entryData);
            }

            ClearLeaderBoardEntries();
            DisplayLeaderBoardEntries(leaderBoardEntryDatas);

            // These checks use _currentPage, not pageIndex; every caller passes _currentPage, so
            // the two match.
            PrevButton.interactable = _currentPage > 0;
            NextButton.interactable = _currentPage < numOfpages - 1;
            // 0 is the bottom of a vertical ScrollRect.
            _scrollRect.verticalNormalizedPosition = 0.0f;
            PageText.text = (_currentPage + 1) + "/" + numOfpages;
        });

    }

    /// <summary>
    /// Fields missing from the JSON keep their defaults; Score is read as a double and narrowed to
    /// float. FacebookId comes from FacebookAppId, the key that PostScore and getrank send.
    /// </summary>
    SFLeaderBoardEntryData LeaderBoardEntryJsonToData(JSONObject entryObject)
    {
        var leaderBoardEntryData = new SFLeaderBoardEntryData();
        entryObject.GetField(ref leaderBoardEntryData.FirstName, "FirstName");
        entryObject.GetField(ref leaderBoardEntryData.LastName, "LastName");
        entryObject.GetField(ref leaderBoardEntryData.FacebookId, "FacebookAppId");
        double entryScore = 0;
        entryObject.GetField(ref entryScore, "Score");
        entryObject.GetField(ref leaderBoardEntryData.Country, "Country");
        leaderBoardEntryData.Score = (float)entryScore;
        leaderBoardEntryData.Invitable = false;
        return leaderBoardEntryData;
    }

    /// <summary>
    /// Destroys each row object and empties the list, so the next display starts from nothing.
    /// </summary>
    void ClearLeaderBoardEntries()
    {
        for (int i = 0; i < Entries.Count; i++)
        {
            GameObject.Destroy(Entries[i].gameObject);
        }

        Entries.Clear();
    }

    /// <summary>
    /// Each clone is activated because the template is inactive, then parented without keeping its
    /// world position; rows appear in list order.
    /// </summary>
    void DisplayLeaderBoardEntries(List<SFLeaderBoardEntryData> leaderBoardEntryData)
    {
        foreach (var entryData in leaderBoardEntryData)
        {
            var entry = Instantiate<SFLeaderBoardEntry>(LeaderBoardEntryTemplate);

            entry.gameObject.SetActive(true);

            entry.transform.SetParent(LeaderBoardEntryTemplate.transform.parent, false);
            Entries.Add(entry);
            entry.SetData(entryData);
        }
    }

    /// <summary>
    /// Sends the profile and _bestScore. InLeaderBoards turns true only on success, and a failure
    /// is silently ignored.
    /// </summary>
    public void PostScore(Soomla.Profile.UserProfile profile)
    {
        var jsonObj = new JSONObject();
        jsonObj.AddField("FacebookAppId", profile.ProfileId);
        jsonObj.AddField("FirstName", profile.FirstName);
        jsonObj.AddField("LastName", profile.LastName);
        jsonObj.AddField("DeviceType", DeviceType);
        jsonObj.AddField("Score", _bestScore);

        SFCyvaFenServer.GetInstance().SendRequest("postscore", jsonObj, (bool result, JSONObject resultObj, byte[] data) =>
        {
            if (!result)
                return;

            InLeaderBoards = true;
        });

    }

    /// <summary>
    /// Runs a chain of login, then the first page of Facebook friends, then a getleaderboards
    /// request filtered to those ids plus the player's own id.
    /// </summary>
    public void OnFriendsButtonClicked()
    {

        _socialManager.EnsureLoggedIn(Soomla.Profile.Provider.FACEBOOK, (bool result) =>
        {
            if (!result)
                return;

            UpdateFacebookInfo();
            _loadingIndicator.Enable(true);
            GetFriends(0, false, (bool fbResult, List<SFLeaderBoardEntryData> friends, bool hasMore) =>
            {
                if (!fbResult)
                {
                    _loadingIndicator.Enable(false);
                    return;
                }

                var jsonObj = new JSONObject();
                jsonObj.AddField("DeviceType", DeviceType);
                jsonObj.AddField("Page", 0);

                // The extra last slot holds the player's id, or an empty string when there is no
                // profile, so the player's own entry can be returned with the friends.
                var friendsArray = new JSONObject[friends.Count + 1];

                for (var i = 0; i < friends.Count; i++)
                {
                    friendsArray[i] = JSONObject.CreateStringObject(friends[i].FacebookId);
                }

                var profile = _socialManager.GetUserProfile(Soomla.Profile.Provider.FACEBOOK);
                friendsArray[friendsArray.Length - 1] = JSONObject.CreateStringObject(profile == null ? string.Empty : profile.ProfileId);
                var friendsJsonArray = new JSONObject(friendsArray);
                jsonObj.AddField("FacebookAppIds", friendsJsonArray);

                // Tab styling changes only after a successful reply; on failure the previous view
                // stays.
                SFCyvaFenServer.GetInstance().SendRequest("getleaderboards", jsonObj, (bool res, JSONObject resObj, byte[] data) =>
                {
                    _loadingIndicator.Enable(false);
                    if (!res)
                    {
                        return;
                    }

                    AllButton.GetComponentInChildren<Text>().color = new Color(1, 1, 1, 0.5f);
                    FriendsButton.GetComponentInChildren<Text>().color = new Color(1, 1, 1, 1);
                    RewardsButton.GetComponentInChildren<Text>().color = new Color(1, 1, 1, 0.5f);

                    InviteFriendsButton.gameObject.SetActive(true);
                    PageText.transform.parent.gameObject.SetActive(false);
                    Separator.gameObject.SetActive(false);

                    var leaderBoardEntryDatas = new List<SFLeaderBoardEntryData>();
                    var entries = resObj["Entries"];
                    for (var i = 0; i < entries.Count; i++)
                    {
                        var entryData = LeaderBoardEntryJsonToData(entries[i]);
                        // Ranks restart at 1 within the friends list and are unrelated to global
                        // ranks.
                        entryData.Rank = i + 1;
                        leaderBoardEntryDatas.Add(entryData);
                    }

                    ClearLeaderBoardEntries();
                    DisplayLeaderBoardEntries(leaderBoardEntryDatas);
                    _loadingIndicator.Enable(false);
                    // The scroll position is reset after a 0.1 second timer, not immediately.
                    SFTimerManager.GetInstance().AddTimer(0.1f, () => _scrollRect.verticalNormalizedPosition = 0.0f);

                    // Counts rows whose id differs from the player's, so 5 rows including the
                    // player give 4; the count is saved as a string for the Rewards tab.
                    var numFriends = 0;
                    foreach (var leaderBoardEntry in leaderBoardEntryDatas)
                    {
                        if (leaderBoardEntry.FacebookId != profile.ProfileId)
                            ++numFriends;
                    }

                    Soomla.KeyValueStorage.SetValue("NumFriends", "" + numFriends);
                });
                
            });
            
        });
    }

    public void OnRewardsButtonClicked()
    {

        // Reads the count saved by the Friends tab; it stays 0 if the Friends tab has never
        // succeeded.
        var numFriends = 0;
        var v = Soomla.KeyValueStorage.GetValue("NumFriends");
        if (!string.IsNullOrEmpty(v))
        {
            numFriends = Convert.ToInt32(v);
        }

        ClearLeaderBoardEntries();

        InviteFriendsButton.gameObject.SetActive(true);
        AllButton.GetComponentInChildren<Text>().color = new Color(1, 1, 1, 0.5f);
        FriendsButton.GetComponentInChildren<Text>().color = new Color(1, 1, 1, 0.5f);
        RewardsButton.GetComponentInChildren<Text>().color = new Color(1, 1, 1, 1);
        PageText.transform.parent.gameObject.SetActive(false);
        Separator.gameObject.SetActive(true);

        // Rows are cleared before the reward widgets update, and no server request is made on this
        // tab.
        CheckFriendRewards(numFriends);
        SFTimerManager.GetInstance().AddTimer(0.1f, () => _scrollRect.verticalNormalizedPosition = 0.0f);
    }

    /// <summary>
    /// Shows the paged view again and reloads the last viewed page from the server.
    /// </summary>
    public void OnAllButtonClicked()
    {
        AllButton.GetComponentInChildren<Text>().color = new Color(1, 1, 1, 1);
        FriendsButton.GetComponentInChildren<Text>().color = new Color(1, 1, 1, 0.5f);
        RewardsButton.GetComponentInChildren<Text>().color = new Color(1, 1, 1, 0.5f);
        InviteFriendsButton.gameObject.SetActive(false);
        PageText.transform.parent.gameObject.SetActive(true);
        Separator.gameObject.SetActive(false);

        RequestPage(_currentPage);
    }
    
    /// <summary>
    /// Calls the Graph API for /me/friends or /me/invitable_friends. On error it reports (false,
    /// null, false); otherwise it reports the parsed list and whether more pages exist. A null
    /// callback is allowed.
    /// </summary>
    public void GetFriends(int pageNumber, bool invitableFriends, UnityAction<bool, List<SFLeaderBoardEntryData>, bool> onGotContactsAction)
    {

        var req = invitableFriends ? "invitable_friends" : "friends";

        FB.API("/me/" + req + "?fields=id,name,picture.width(32).height(32),email,first_name,last_name,locale&limit=200&offset=" + 100 * pageNumber,
            Facebook.HttpMethod.GET, (result) =>
            {
                if (result.Error != null)
                {
                    SFDebug.Log("Error getting friends from facebook.Error=" + result.Error);
                    if (onGotContactsAction != null)
                        onGotContactsAction(false, null, false);
                }
                else
                {
                    var retVal = new List<SFLeaderBoardEntryData>();

                    var jsonObj = new JSONObject(result.Text);
                    var dataList = jsonObj["data"].list;
                    int rank = 0;

                    foreach (var dataDict in dataList)
                    {

                        var invitableFriendData = new SFLeaderBoardEntryData();

                        dataDict.GetField(ref invitableFriendData.FirstName, "first_name");
                        dataDict.GetField(ref invitableFriendData.LastName, "last_name");
                        dataDict.GetField(ref invitableFriendData.FacebookId, "id");
                        // Each item must carry picture.data.url; the value is read without checks.
                        invitableFriendData.PictureLink = dataDict["picture"]["data"]["url"].str;
                        invitableFriendData.Invitable = invitableFriends;
                        // Ranks follow the order of the reply and start at 1.
                        invitableFriendData.Rank = ++rank;
                        dataDict.GetField(ref invitableFriendData.Country, "locale");
                        // A locale such as en_US is cut to its last two characters, US; shorter
                        // values are kept as they are.
                        if (invitableFriendData.Country.Length > 2)
                        {
                            invitableFriendData.Country = invitableFriendData.Country.Substring(invitableFriendData.Country.Length - 2, 2);
                        }
                        string email = string.Empty;
                        dataDict.GetField(ref email, "email");

                        retVal.Add(invitableFriendData);

                    }
                    var pagingDict = jsonObj["paging"];
                    // More pages exist only when the reply has paging.next.
                    var hasMore = pagingDict != null && pagingDict["next"] != null;

                    if (onGotContactsAction != null)
                    {
                        onGotContactsAction(true, retVal, hasMore);
                    }

                }

            }, null);
    }

    /// <summary>
    /// Restores the values saved by the last successful getrank; each one stays -1 when its key is
    /// absent.
    /// </summary>
    void GetStoredRank()
    {
        Rank = -1;
        var storedRank = Soomla.KeyValueStorage.GetValue("Rank");
        if (storedRank != null)
        {
            Rank = Convert.ToInt32(storedRank);
        }

        TotalCount = -1;
        var storedTotalCount = Soomla.KeyValueStorage.GetValue("TotalCount");
        if (storedTotalCount != null)
        {
            TotalCount = Convert.ToInt32(storedTotalCount);
        }

    }

    /// <summary>
    /// Starts registration if it is not complete; all further work runs in the handler passed to
    /// AddRegistrationCompletedHandler.
    /// </summary>
    public void RequestRank(float score, UnityAction<bool, int, int, bool> rankAction)
    {

        if (!SFCyvaFenServer.GetInstance().IsRegistrationCompleted())
        {
            SFCyvaFenServer.GetInstance().SendRegistrationRequest();
        }

        SFCyvaFenServer.GetInstance().AddRegistrationCompletedHandler((bool regRes) =>
        {
            // Unity's overloaded == treats a destroyed component as null, so the handler stops if
            // this panel was destroyed in the meantime.
            if (this == null)
            {
                return;
            }
            if (!regRes)
            {
                GetStoredRank();
                if (rankAction != null)
                {
                    rankAction(false, Rank, TotalCount, false);
                }
                return;
            }

            // _bestScore is overwritten with the requested score before it is sent.
            _bestScore = score;

            var jsonObj = new JSONObject();
            jsonObj.AddField("DeviceType", DeviceType);
            var profile = _socialManager.GetUserProfile(Soomla.Profile.Provider.FACEBOOK);
            if (profile != null)
            {
                jsonObj.AddField("FacebookAppId", profile.ProfileId);
            }
            jsonObj.AddField("Score", _bestScore);

            SFCyvaFenServer.GetInstance().SendRequest("getrank", jsonObj, (bool res, JSONObject resObj, byte[] data) =>
            {
                if (!res)
                {
                    GetStoredRank();
                    if (rankAction != null)
                    {
                        rankAction(false, Rank, TotalCount, false);
                    }
                    return;
                }

                int rank = 0, totalCount = 0;
                bool inleaderboards = false;
                resObj.GetField(ref rank, "Rank");
                resObj.GetField(ref totalCount, "Count");
                resObj.GetField(ref inleaderboards, "InLeaderboards");

                // The callback runs before the fields below are assigned, so code that reads Rank
                // or InLeaderBoards inside it still sees the old values.
                if (rankAction != null)
                {
                    rankAction(true, rank, totalCount, inleaderboards);
                }

                Rank = rank;
                TotalCount = totalCount;
                InLeaderBoards = inleaderboards;

                // Saved as strings so GetStoredRank can fall back on them when registration or
                // getrank fails.
                Soomla.KeyValueStorage.SetValue("Rank", string.Empty + Rank);
                Soomla.KeyValueStorage.SetValue("TotalCount", string.Empty + TotalCount);
            });

        });
    }

    /// <summary>
    /// Assigns OnInviteFinished rather than adding to it, replacing any earlier handler, and then
    /// opens the Facebook invite; the handler records and logs the recipient count.
    /// </summary>
    public void OnInviteButtonClicked()
    {
        _socialManager.EnsureLoggedIn(Soomla.Profile.Provider.FACEBOOK, (bool result) =>
        {
            if (!result)
                return;

            UpdateFacebookInfo();

            Soomla.Profile.ProfileEvents.OnInviteFinished = (Soomla.Profile.Provider provider, string name, List<string> to, string payload) =>
            {
                SFStatisticsManager.GetInstance().RecordAction("InviteFriends", string.Empty, to.Count);
                SFDebug.Log("invited " + to.Count + " friends");
            };

            Soomla.Profile.SoomlaProfile.Invite(Soomla.Profile.Provider.FACEBOOK, "Play the bait", "The Bait", string.Empty, null);
        });
    }

    /// <summary>
    /// GetComponentsInChildren returns only active reward widgets by default, so inactive ones keep
    /// their previous count.
    /// </summary>
    public void CheckFriendRewards(int numFriends)
    {
        var friendRewards = GetComponentsInChildren<SFLeaderBoardFriendReward>();

        foreach (var friendReward in friendRewards)
        {
            friendReward.SetNumFriends(numFriends);
        }
    }

    /// <summary>
    /// On the last page RequestPage leaves Next disabled.
    /// </summary>
    public void OnNextButtonClicked()
    {
        _currentPage++;
        RequestPage(_currentPage);
    }

    /// <summary>
    /// Stops at page 0, in line with the disabled Prev button.
    /// </summary>
    public void OnPrevButtonClicked()
    {
        if (_currentPage == 0)
            return;

        _currentPage--;
        RequestPage(_currentPage);
    }

}
