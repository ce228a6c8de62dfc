/*
 * Signs the local player in to the platform's social service as soon as the component starts, and
 * keeps the sign-in result, user name and id from the callback. The score, leaderboard and
 * login-check methods do no platform work.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameCenterSupport : MonoBehaviour
{
    ILeaderboard m_Leaderboard = null;
	
	public bool mLoggedIn = false;
	string mUsername;
	string mUserID;

    // GameCenter API callback methods
    public void GameCenterLogon(bool success)
    {
        if (success)
        {
			mLoggedIn = true;
			mUsername = Social.localUser.userName;
			mUserID = Social.localUser.id;
        }
        else
        {
			mLoggedIn = false;
			// On failure only the name is cleared, so mUserID keeps the id from any earlier
			// successful sign-in.
			mUsername = string.Empty;
        }
    }

    // Hands the logon callback to the platform's sign-in when the component starts.
    public void Start() { Social.localUser.Authenticate(GameCenterLogon); }

    public void PostScore(int newScore, string tableID)
    {
    }

    public void PostScoreResult(bool result)
    {
    }

    public void DisplayLeaderboards()
    {
    }

    // Game Center utilities
    public bool CheckLoggedIn()
    {		
		return false;
    }
    public string GetUsername()
    {
        return mUsername;
    }

    public void Main() { }
}
