/*
 * Fills one leaderboard row from an SFLeaderBoardEntryData: rank, name, score, alternating row
 * colour, country flag and profile picture. The picture comes straight from the data's link when
 * there is one. Otherwise it first asks the Facebook Graph API for the picture URL and then loads
 * it. Images are loaded through a new SFWebImageLoader GameObject each time.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Facebook;
using Soomla;
using Soomla.Profile;

public class SFLeaderBoardEntry : MonoBehaviour {
    public Image FlagImage;
    public Text  NameText;
    public Text  ScoreText;
    public Image ProfileImage;
    public Text  RankText;
    public Color PrimaryColor;
    public Color SecondaryColor;
    public Image BackgroundImage;

    SFLeaderBoardEntryData _data;
    Animator               _animator;

	// Use this for initialization
	void Start () {
        _animator = gameObject.GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Can run before Start, so the Animator is looked up again here rather than relying on the
    /// field.
    /// </summary>
    public void SetData(SFLeaderBoardEntryData data) {
        _data = data;

        if (data.PictureLink == null) {
            // redirect=false returns JSON holding data.url rather than the image; the URL is
            // cached on the data and then loaded.
            FB.API("/" + data.FacebookId + "/picture?width=48&height=48&redirect=false", HttpMethod.GET, (FBResult res) => {
                JSONObject obj = new JSONObject(res.Text);
                if (obj["data"] != null && obj["data"]["url"] != null) {
                    _data.PictureLink = obj["data"]["url"].str;
                    LoadPicture();
                }
            });
        }

        // Alternates row colours by rank parity: rank 2 gets PrimaryColor, rank 3 gets
        // SecondaryColor.
        if (data.Rank % 2 == 0) {
            BackgroundImage.color = PrimaryColor;
        }
        else {
            BackgroundImage.color = SecondaryColor;
        }

        RankText.text = string.Empty + data.Rank;

        NameText.text = string.Empty;
        NameText.text += data.FirstName + " " + data.LastName;

        // One decimal place; a score of 12.34 shows as "12.3".
        ScoreText.text = string.Format("{0:F1}", data.Score);

        _animator = gameObject.GetComponent<Animator>();
        _animator.SetBool("IsInvitable", data.Invitable);
        _animator.SetInteger("rank", data.Rank);
        // The flag stays hidden until its image loads; it is only requested for two-letter country
        // codes, lowercased into the URL.
        FlagImage.gameObject.SetActive(false);
        if (data.Country != null && data.Country.Length == 2) {
            GameObject flagObj = new GameObject();
            SFWebImageLoader webImageLoader = flagObj.AddComponent<SFWebImageLoader>();
            webImageLoader.ImageUrl = "http://www.gameservices.example/games/flags/16/" + data.Country.ToLower() + ".jpg";
            webImageLoader.WebImageLoadedHandler = (Texture2D texture) => {
                if (texture == null) {
                    SFDebug.Log("failed to load image for user");
                    return;
                }
                // The row may be destroyed before the download finishes, so the image reference is
                // checked.
                if (FlagImage != null) {
                    SFDebug.Log("Loaded flag url = " + webImageLoader.ImageUrl + " width=" + texture.width + " height=" + texture.height);
                    FlagImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
                    FlagImage.gameObject.SetActive(true);
                }
            };
        }
        // Returns at once when there is no link yet; in that case the Facebook callback loads the
        // picture later.
        LoadPicture();

    }

    void LoadPicture() {
        if (_data.PictureLink == null) {
            return;
        }
        GameObject obj = new GameObject();
        var       webImageLoader = obj.AddComponent<SFWebImageLoader>();
        webImageLoader.ImageUrl = _data.PictureLink;
        webImageLoader.WebImageLoadedHandler = (Texture2D texture) => {
            if (texture == null) {
                SFDebug.Log("failed to load image for user");
                return;
            }
            SFDebug.Log("texture w=" + texture.width + " h=" + texture.height);
            if (ProfileImage != null) {
                ProfileImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
            }
        };
    }

    public void OnInviteButtonClicked() {
        // Assigns rather than adds the global invite callback, so only the latest click's handler
        // runs; it records how many friends were invited.
        ProfileEvents.OnInviteFinished = (Provider provider, string name, List<string> to, string payload) => {
            SFStatisticsManager.GetInstance().RecordAction("InviteFriends", string.Empty, to.Count);
            SFDebug.Log("invited " + to.Count + " friends");
        };

        SoomlaProfile.Invite(Provider.FACEBOOK, "Play the bait", "The Bait");
    }
}
