/*
 * Copies stamina, random-box count and stars from BalanceController into its own fields and logs
 * them, leaving the sources unchanged.
 */
using UnityEngine;

public class RandomboxController : MonoSingleton<RandomboxController>
{
    public int m_iStamina = 0;
    public int m_iRandomBox = 0;
    public int m_iStars = 0;

    public void ApplyRegenStaminaAtRandombox()
    {
        m_iStamina = BalanceController.SaveData.m_iStamina;
        Debug.Log("RandomboxController stamina : " + m_iStamina);
    }

    public void UpdateStockInfo()
    {
        // The box count comes from the cloud-synced data, while stars come from the device-only
        // save data.
        m_iRandomBox = BalanceController.SyncData.iRandomBox;
        m_iStars = BalanceController.SaveData.m_iStars;
        Debug.Log("RandomboxController boxes : " + m_iRandomBox + ", stars : " + m_iStars);
    }
}
