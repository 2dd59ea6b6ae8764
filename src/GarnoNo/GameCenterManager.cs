using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// Posts the player's level to the leaderboard and opens it, through the device's social
    /// service.
    /// </summary>
    public class GameCenterManager : MonoSingleton<GameCenterManager>
    {
        public string LeaderboardId = "level";

        public void PostScoreOnLeaderBoard(int score)
        {
            Social.ReportScore(score, LeaderboardId, success => { });
        }

        public void ShowLeaderboard()
        {
            Social.ShowLeaderboardUI();
        }
    }
}
