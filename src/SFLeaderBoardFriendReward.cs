/*
 * Shows a friend count against RequiredFriendsCount as text and toggles an owned state through the
 * Animator on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

public class SFLeaderBoardFriendReward : MonoBehaviour {

    public Text FriendCounterText;
    public int RequiredFriendsCount = 2;
    public string RewardItemId = string.Empty;
    public int RewardCount = 2;
    
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void SetNumFriends(int numFriends) {
        // Starting from string.Empty makes + concatenate, so 1 friend with the default of 2 shows
        // "1/2".
        FriendCounterText.text = string.Empty + numFriends + "/" + RequiredFriendsCount;
    }

    public void SetOwned(bool owned) {
        Animator animator = GetComponent<Animator>();
        animator.SetBool("IsOwned", owned);
    }
}
