using UnityEngine;

/// <summary>
/// Hands a new top score to the game service's leaderboard.
/// </summary>
public class LeaderboardManager : MonoBehaviour
{
	public string leaderboardId;

	public void SubmitScore (int score)
	{
		UM_GameServiceManager.instance.SubmitScore (leaderboardId, score);
	}
}
