/*
 * Keeps a copy of saved stamina and an open flag for the reward scene, logging each update without
 * altering BalanceController's data.
 */
using UnityEngine;

public class RewardController : MonoSingleton<RewardController>
{
    public int m_iStamina = 0;
    public bool m_bOpen = false;

    public void ApplyRegenStaminaAtReward()
    {
        m_iStamina = BalanceController.SaveData.m_iStamina;
        Debug.Log("RewardController stamina : " + m_iStamina);
    }

    public void OpenRewardScene(bool bOpen)
    {
        m_bOpen = bOpen;
        Debug.Log("RewardController open : " + m_bOpen);
    }
}
