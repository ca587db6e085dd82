using UnityEngine;

/// <summary>
/// Reports the score that Game saved under "LastScore" to the game's leaderboard.
/// </summary>
public class SocialComponent : MonoBehaviour {
	private static SocialComponent _Instance = null;

	public string LeaderboardId;

	public static SocialComponent Instance()
	{
		return _Instance;
	}

	// Use this for initialization
	void Start ()
	{
		_Instance = this;
	}

	public void ReportLastScore ()
	{
		Social.ReportScore(PlayerPrefs.GetInt("LastScore", 0), LeaderboardId, success => Debug.Log("score reported: " + success));
	}
}
