/*
 * Sets m_bStaminaFull when saved stamina is at or above MAX_STAMINA, and logs the result without
 * changing any saved value.
 */
using UnityEngine;

public class CityMapController : MonoSingleton<CityMapController>
{
    public bool m_bStaminaFull = false;

    public void ApplyCityStaminaFull()
    {
        m_bStaminaFull = BalanceController.SaveData.m_iStamina >= BalanceController.MAX_STAMINA;
        Debug.Log("CityMapController stamina full : " + m_bStaminaFull);
    }
}
