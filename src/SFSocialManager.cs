/*
 * Keeps one persistent object that drives social login and posting for Facebook, Twitter and
 * Google through the profile library's events. One SFProviderState per provider holds the login
 * flag, the profile and a pending story or photo. Posting while logged out caches the item, blocks
 * input on every canvas and starts a login. OnLoginFinished then posts the cached item, while a
 * failed or cancelled login drops it, and the social action callbacks release the input block.
 * Leaderboard calls go to Social.Active, and scores are sent only after OnAuthenticated has
 * reported success.
 */
using UnityEngine;
using Soomla.Profile;

using UnityEngine.SocialPlatforms;

using UnityEngine.Events;

public class SFSocialManager : MonoBehaviour 
{

	/// <summary>
	/// The Facebook and Twitter handlers get true on a finished login and false on a cancelled or
	/// failed one.
	/// </summary>
	public UnityAction<bool> GooglePlayAuthenticatedHandler;
	public UnityAction<bool> FacebookLoggedInHandler;
	public UnityAction<bool> TwitterLoggedInHandler;

	private bool _googlePlayAuthenticated;
	private System.Collections.Generic.List<CanvasGroup> _addedGroups = new System.Collections.Generic.List<CanvasGroup>();

	/// <summary>
	/// GetProviderState reads these by index as Facebook 0, Twitter 1 and Google 2, so the order
	/// must stay in step with it.
	/// </summary>
	SFProviderState[] ProviderStates = new SFProviderState[]
	{
		new SFProviderState
		{
			Provider = Provider.FACEBOOK,
		},
		new SFProviderState
		{
			Provider = Provider.TWITTER,
			LoggedIn = false,
		},
		new SFProviderState
		{
			Provider = Provider.GOOGLE,
		},
	};

	/// <summary>
	/// Only one waiting callback is held; a second EnsureLoggedIn before the login ends replaces
	/// the first.
	/// </summary>
	UnityAction<bool> _onLoggedIn;

	public void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void Start () 
	{
		// Every later copy finds the earlier instance and destroys itself before subscribing to
		// any event, so each library event is handled by one object.
		var instances = FindObjectsOfType<SFSocialManager>();
		if (instances.Length > 1)
		{
			Destroy(gameObject);
			Destroy(this);
			return;
		}

		ProfileEvents.OnLoginFinished += OnLoginFinished;
		ProfileEvents.OnLoginCancelled += OnLoginCancelled;
		ProfileEvents.OnLoginFailed += OnLoginFailed;

		ProfileEvents.OnSocialActionCancelled += OnSocialActionCancelled;
		ProfileEvents.OnSocialActionFailed += OnSocialActionFailed;
		ProfileEvents.OnSocialActionFinished += OnSocialActionFinished;

		SoomlaProfile.Initialize();
	}

	void OnSocialActionCancelled (Provider provider, SocialActionType actionType, string s)
	{
		SFDebug.Log("action cancelled");
		BlockInput(false);
	}

	void OnSocialActionFailed (Provider provider, SocialActionType actionType, string s1, string s2)
	{
		SFDebug.LogError("action cancelled s1=" + s1 + " s2=" + s2);
		BlockInput(false);
	}


	void OnSocialActionFinished (Provider provider, SocialActionType actionType, string s1)
	{
		BlockInput(false);
	}

	void Update () 
	{
	
	}

	public void OnLoginFinished(UserProfile profile, bool b, string arg3)
	{
		if (profile.Provider == Provider.FACEBOOK && FacebookLoggedInHandler != null)
		{
			FacebookLoggedInHandler.Invoke(true);
		}

		if (profile.Provider == Provider.TWITTER && TwitterLoggedInHandler != null)
		{
			TwitterLoggedInHandler.Invoke(true);
		}

		if (profile.Provider == Provider.FACEBOOK)
		{
			Soomla.KeyValueStorage.SetValue("LastFacebookId", profile.ProfileId);

		}

		SFDebug.Log("logging in to " + profile.Provider + " completed succesfully");

		var state = GetProviderState(profile.Provider);
		state.LoggedIn = true;
		state.Profile = profile;

		// A cached story is checked before a cached photo. While a post runs, input stays blocked
		// until a social action callback releases it; with nothing cached, input is released here.
		if (state.CachedStory != null)
		{
			PostStory(state.CachedStory);
			state.CachedStory = null;
		}
		else if (state.CachedPhoto != null)
		{
			PostImage(state.CachedPhoto);
			state.CachedPhoto = null;
		}
		else
		{
			BlockInput(false);
		}

		// The pending callback is cleared after its single call.
		if (_onLoggedIn != null)
		{
			_onLoggedIn(true);
			_onLoggedIn = null;
		}

	}
	public void OnLoginCancelled(Provider provider, bool b, string arg3)
	{
		SFDebug.Log("logging to " + provider + " was cancelled by user.");

		// Both cached items are cleared, so a later login for this provider does not post them.
		ProviderLoginFailed (provider);
		if (provider == Provider.FACEBOOK && FacebookLoggedInHandler != null)
		{
			FacebookLoggedInHandler.Invoke(false);
		}

		if (provider == Provider.TWITTER && TwitterLoggedInHandler != null)
		{
			TwitterLoggedInHandler.Invoke(false);
		}
	}

	public void OnLoginFailed (Provider provider, string t1, bool arg3, string arg4)
	{
		SFDebug.LogError("logging to " + provider + " failed. t1 = " + t1 + " arg3 = " + arg3 + " arg4 = " + arg4);

		ProviderLoginFailed (provider);
		if (provider == Provider.FACEBOOK && FacebookLoggedInHandler != null)
		{
			FacebookLoggedInHandler.Invoke(false);
		}

		if (provider == Provider.TWITTER && TwitterLoggedInHandler != null)
		{
			TwitterLoggedInHandler.Invoke(false);
		}
	}

	void ProviderLoginFailed(Provider provider)
	{
		BlockInput(false);
		var state = GetProviderState(provider);
		state.CachedStory = null;
		state.CachedPhoto = null;
		
		if (_onLoggedIn != null)
		{
			_onLoggedIn(false);
			_onLoggedIn = null;
		}
	}

	public void PostStory(Provider provider, string message, string name, string caption, string description, string link, string pictureUrl, Reward reward)
	{
		var story = new SFSocialStory
		{
			Provider = provider,
			Message = message,
			Name = name, 
			Caption = caption,
			Description = description,
			Link = link,
			PictureUrl = pictureUrl,
			StoryReward = reward,
		};
		var state = GetProviderState(provider);
		// The story waits in the provider state and is posted from OnLoginFinished; if the login
		// fails or is cancelled, it is discarded unposted.
		if (!state.LoggedIn)
		{
			state.CachedStory = story;
			SFDebug.Log("logging in to provider " + provider);
			BlockInput(true);
			SoomlaProfile.Login(provider, string.Empty, null);
		}
		else
		{
			BlockInput(true);
			PostStory(story);
		}

	}

	public void PostImage(Provider provider, string message, string filename, Texture2D texture, string payLoad, Reward reward)
	{
		var photo = new SFSocialPhoto
		{
			Provider = provider,
			Message = message,
			FileName = filename,
			Texture = texture,
			Payload = payLoad,
			PhotoReward = reward,
		};
		
		var state = GetProviderState(provider);
		if (!state.LoggedIn)
		{
			state.CachedPhoto = photo;
			SFDebug.Log("logging in to provider " + provider);
			BlockInput(true);
			SoomlaProfile.Login(provider, string.Empty, null);
		}
		else
		{
			BlockInput(true);
			PostImage(photo);
		}
	}

	void PostImage(SFSocialPhoto photo)
	{
		SoomlaProfile.UploadImage(photo.Provider, photo.Message, photo.FileName, photo.Texture, photo.Payload, photo.PhotoReward);
	}

	void PostStory(SFSocialStory story)
	{
		SoomlaProfile.UpdateStory(story.Provider, story.Message, story.Name, story.Caption, story.Description, story.Link, story.PictureUrl, string.Empty, story.StoryReward);
	}

	private SFProviderState GetProviderState(Provider provider)
	{
		if (provider == Provider.FACEBOOK) { return ProviderStates[0]; } 
		if (provider == Provider.TWITTER) { return ProviderStates[1]; }
		if (provider == Provider.GOOGLE) { return ProviderStates[2]; }
		// Any other provider gives null.
		return null;
	}

	/// <summary>
	/// Blocking adds a CanvasGroup where a canvas has none; unblocking destroys only the groups it
	/// added, and the ones that existed before blocking are made interactable again.
	/// </summary>
	void BlockInput(bool block)
	{
		var canvases = FindObjectsOfType<Canvas>();
		foreach (var canvas in canvases)
		{
			var group = canvas.gameObject.GetComponent<CanvasGroup>();
			if (block)
			{
				if (group == null)
				{
					group = canvas.gameObject.AddComponent<CanvasGroup>();
					_addedGroups.Add(group);

				}
				group.interactable = false;
			}
			else
			{
				if (group != null)
				{
					group.interactable = true;
					if (_addedGroups.Remove(group))
					{
						Destroy(group);
					}
				}
			}
		}
	}

	public void InitializeGooglePlayServices()
	{
	}

	public void AuthenticateGooglePlay()
	{
	}

	public void SetDefaultLeaderBoardUI(string leaderboardId)
	{
	}

	public void ShowLeaderBoardUI()
	{
		Social.Active.ShowLeaderboardUI();
	}

	public void PostScore(long score, string leaderBoardId)
	{
		// _googlePlayAuthenticated turns true only when OnAuthenticated receives success; until
		// then scores are logged and dropped.
		if (!_googlePlayAuthenticated)
		{
			SFDebug.Log("trying to post a score without being authenticated");
			return;
		}
		Social.Active.ReportScore(score, leaderBoardId, OnPostedScore);
	}

	private void OnPostedScore(bool success)
	{
		if (success)
		{
			SFDebug.Log("score posted successfully");
		}
		else
		{
			SFDebug.Log("failed to post score");
		}
	}

	private void OnAuthenticated(bool success)
	{
		SFDebug.Log("Google Play authentication result=" + success);
		_googlePlayAuthenticated = success;
		if (GooglePlayAuthenticatedHandler != null)
		{
			GooglePlayAuthenticatedHandler(success);
		}
	}

	 public static bool IsLoggedInFacebook()
	{
		// Asks the library directly instead of ProviderStates, so the answer can differ from the
		// flag that EnsureLoggedIn and the post methods use.
		bool loggedIn = SoomlaProfile.IsLoggedIn(Provider.FACEBOOK);
		SFDebug.Log("Facebook login state 1 : " + loggedIn);
		return loggedIn;
	}

	public static bool IsLoggedInTwitter()
	{
		return SoomlaProfile.IsLoggedIn(Provider.TWITTER);
	}

	public bool IsGooglePlayAuthenticated()
	{
		return _googlePlayAuthenticated;
	}


	public void EnsureLoggedIn(Provider provider, UnityAction<bool> onLoggedIn)
	{
		var state = GetProviderState(provider);
		// An already logged-in provider answers at once, without blocking input or storing the
		// callback.
		if (state.LoggedIn)
		{
			onLoggedIn.Invoke(true);
		}
		else
		{
			_onLoggedIn = onLoggedIn;
			BlockInput(true);
			SoomlaProfile.Login(provider, string.Empty, null);
		}
	}

	/// <summary>
	/// Null until a login for that provider has finished, and null again after Logout.
	/// </summary>
	public UserProfile GetUserProfile(Provider provider)
	{
		var state = GetProviderState(provider);
		return state.Profile;
	}

	public void Logout(Provider provider)
	{
		var state = GetProviderState(provider);
		// Clearing the cached state makes the next post or EnsureLoggedIn start a fresh login.
		SoomlaProfile.Logout(provider);
		state.Profile = null;
		state.LoggedIn = false;
	}
}
