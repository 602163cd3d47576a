/*
 * Copies the ticks remaining until the next timed reward and the reward count from
 * BalanceController, and logs the wait.
 */
using UnityEngine;

public class TimeRewardController : MonoSingleton<TimeRewardController>
{
    public long m_lRemainTicks = 0;
    public int m_iReward = 0;

    public void UpdateStockInfo()
    {
        m_lRemainTicks = BalanceController.Instance.GetRemainReward();
        m_iReward = BalanceController.SyncData.iReward;
        // Math.Max clamps a negative remainder to zero, so a reward already due logs 00:00:00.
        Debug.Log("TimeRewardController rewards : " + m_iReward + ", next in " + System.TimeSpan.FromTicks(System.Math.Max(m_lRemainTicks, 0)));
    }
}
