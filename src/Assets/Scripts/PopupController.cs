/*
 * Tracks whether a popup is open, which kind it is and which avatar it shows, logging each change.
 */
using UnityEngine;

public class PopupController : MonoSingleton<PopupController>
{
    public enum POPUP
    {
        NONE = 0,
        NEW_PLAYER,
        GET_NEW_PLAYER
    }
    public POPUP m_ePopup = POPUP.NONE;
    public int m_iPlayer = 0;
    public bool m_bOpen = false;

    public void PopupOpen(bool bOpen, bool bAnimate)
    {
        m_bOpen = bOpen;
        // Closing clears the popup kind, while opening keeps the kind set earlier.
        if (!bOpen)
            m_ePopup = POPUP.NONE;
        Debug.Log("PopupController open : " + m_bOpen);
    }

    /// <summary>
    /// Sets the kind, avatar and open flag together in one step.
    /// </summary>
    public void PopOpenNewPlayer(POPUP ePopup, int iChar, System.Action onClose)
    {
        m_ePopup = ePopup;
        m_iPlayer = iChar;
        m_bOpen = true;
        Debug.Log("PopupController " + m_ePopup + " : avatar " + m_iPlayer);
    }
}
