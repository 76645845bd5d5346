/*
 * Exposes a static Instance, set in Awake, for opening the platform leaderboard UI through Social;
 * after a failed sign-in nothing opens.
 */
using UnityEngine;

public class LeaderBoardHandler : MonoBehaviour
{
    public static LeaderBoardHandler Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    // Signs the player in first when needed.
    public void TryShowLeaderboard()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
            return;
        }
        Social.localUser.Authenticate(success =>
        {
            if (success)
            {
                Social.ShowLeaderboardUI();
            }
        });
    }
}
