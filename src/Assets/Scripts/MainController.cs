/*
 * Copies level, stamina and gold from BalanceController's sync and save data into fields for the
 * title screen, and logs them.
 */
using UnityEngine;

/* 타이틀 화면. */
public class MainController : MonoSingleton<MainController>
{
    public int m_iLevel = 0;
    public int m_iStamina = 0;
    public int m_iGold = 0;
    public bool m_bSynced = false;

    /// <summary>
    /// Refreshes stamina only, leaving level and gold as they were.
    /// </summary>
    public void ApplyRegenStamina()
    {
        m_iStamina = BalanceController.SaveData.m_iStamina;
        Debug.Log("MainController stamina : " + m_iStamina);
    }

    public bool InitStage(bool bSynced)
    {
        // Does nothing and returns false unless the scene mode is SCENE_TITLE, so the caller can
        // tell whether the values were applied.
        if (SceneController.GetInstance().m_eSceneMode != SceneController.SCENE_MODE.SCENE_TITLE)
            return false;

        m_iLevel = BalanceController.SyncData.iLevel;
        m_iStamina = BalanceController.SaveData.m_iStamina;
        m_iGold = BalanceController.SaveData.m_iGold;
        m_bSynced = bSynced;

        Debug.Log("MainController title stage : level " + m_iLevel + ", stamina " + m_iStamina + ", gold " + m_iGold + ", synced " + m_bSynced);
        return true;
    }
}
