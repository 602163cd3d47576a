/*
 * Refreshes avatar-select state for the avatar at m_iCursor through a chain. ChangeSelectPlayer
 * and UpdateSelectScene both call UpdateSelectAvatar, which reads the rank and then calls
 * UpdateUpgradeScene for the item level and a log line.
 */
using UnityEngine;

/* 아바타 선택 화면. */
public class SelectController : MonoSingleton<SelectController>
{
    public int m_iCursor = 0;
    public int m_iStamina = 0;
    public int m_iRank = 0;
    public int m_iItemLvl = 0;

    public void ChangeSelectPlayer(int iChar)
    {
        m_iCursor = iChar;
        UpdateSelectAvatar(false);
    }

    public void UpdateSelectScene(bool bRegen)
    {
        // Stamina is read only here, so ChangeSelectPlayer keeps the previous value.
        m_iStamina = BalanceController.SaveData.m_iStamina;
        UpdateSelectAvatar(bRegen);
    }

    public void UpdateSelectAvatar(bool bSynced)
    {
        // m_iCursor must be a valid index into m_baPlayers, and the element's value becomes the
        // rank as an int.
        m_iRank = BalanceController.Instance.m_baPlayers[m_iCursor];
        UpdateUpgradeScene();
    }

    public void UpdateUpgradeScene()
    {
        // Uses the equip entry at the same cursor index as the rank.
        m_iItemLvl = BalanceController.Instance.SumupOwnedItemLvl(BalanceController.Instance.m_baEquips[m_iCursor]);
        Debug.Log("SelectController avatar " + m_iCursor + " : rank " + m_iRank + ", items " + m_iItemLvl + ", stamina " + m_iStamina);
    }
}
