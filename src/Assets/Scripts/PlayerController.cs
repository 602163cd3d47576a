/*
 * Records the avatar index passed to CreatePlayer, which is -1 until the first call, and logs it.
 */
using UnityEngine;

public class PlayerController : MonoSingleton<PlayerController>
{
    public int m_iPlayer = -1;

    public void CreatePlayer(int iChar)
    {
        m_iPlayer = iChar;
        Debug.Log("PlayerController player : " + m_iPlayer);
    }
}
