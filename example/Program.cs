// Does Unity's part: creates BalanceController (Awake), sends Start, runs a few Update frames,
// then pauses and resumes the application, and prints what the game holds.
using UnityEngine;

Debug.Log("== Awake");
BalanceController balance = BalanceController.Instance;
Debug.Log("level " + BalanceController.SyncData.iLevel + ", stamina " + BalanceController.SaveData.m_iStamina + ", REV " + BalanceController.SyncData.iRev);

Debug.Log("== Start");
balance.gameObject.SendMessage("Start");

Debug.Log("== Update x 3");
Time.deltaTime = 0.5f;
for (int i = 0; i < 3; ++i)
    balance.gameObject.SendMessage("Update");
Debug.Log("next stamina regen in " + (int)balance.m_fChangeTitleTimer + " s");

Debug.Log("== OnApplicationPause(true), OnApplicationPause(false)");
balance.gameObject.SendMessage("OnApplicationPause", true);
balance.gameObject.SendMessage("OnApplicationPause", false);

string sOwned = "";
for (int i = 0; i < BalanceController.MAX_PLAYER; ++i)
{
    if (balance.m_baPlayers[i] != '\0')
        sOwned += " " + i;
}

Debug.Log("== Level " + BalanceController.SyncData.iLevel + ", stamina " + BalanceController.SaveData.m_iStamina
    + ", gold " + balance.GetCoin(0) + ", owned avatars" + sOwned + ", sync " + balance.m_eSyncStatus + " (REV " + BalanceController.SyncData.iRev + ")");
