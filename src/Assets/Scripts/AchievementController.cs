/*
 * Keeps the best score per leaderboard and a flag per reached achievement, each array indexed by
 * its enum value cast to int, and logs every change it makes.
 */
using UnityEngine;

/* Google Play Games 에 보낼 리더보드 점수와 업적. */
public class AchievementController : MonoSingleton<AchievementController>
{
    public enum LEADER_BOARD
    {
        NONE = 0,
        MAX_LEVEL,
        NUMBER_OF_PLAYER
    }

    public enum ACHIEVEMENT
    {
        NONE = 0,
        JADE,
        GOLD,
        TRIPLE,
        MAXX
    }

    /// <summary>
    /// The sizes match the enums: 3 boards from NONE to NUMBER_OF_PLAYER, and 5 achievements from
    /// NONE to MAXX.
    /// </summary>
    public int[] m_iaLeaderBoard = new int[3];
    public bool[] m_baAchievements = new bool[5];

    public void UpdateLeaderBoard(LEADER_BOARD eBoard, int iScore)
    {
        // Only a strictly higher score is kept. With 7 stored, a score of 7 returns at once, and
        // because slots start at 0, scores of 0 or below are never recorded.
        if (iScore <= m_iaLeaderBoard[(int)eBoard])
            return;

        m_iaLeaderBoard[(int)eBoard] = iScore;
        Debug.Log("AchievementController leaderboard " + eBoard + " : " + iScore);
    }

    public void UpdateAchievements(ACHIEVEMENT eAchievement)
    {
        m_baAchievements[(int)eAchievement] = true;
        Debug.Log("AchievementController achievement : " + eAchievement);
    }
}
