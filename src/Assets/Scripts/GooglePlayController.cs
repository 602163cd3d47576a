/*
 * Moves BalanceController.LoadData to and from one saved game named by SAVED_GAME, as eight
 * ';'-separated fields. Both methods return false and do nothing while GooglePlayGamesCloud is
 * offline. Loading calls LoadGameData(false) when no saved game exists, and otherwise fills
 * LoadData and calls LoadGameData(true). Saving serialises LoadData and passes the write result to
 * ConfirmSync.
 */
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

/* Google Play Games 클라우드에 GameSyncData 를 저장하고 읽는다. */
public class GooglePlayController : MonoSingleton<GooglePlayController>
{
    private const string SAVED_GAME = "BalanceSyncData";

    public bool LoadCloudData()
    {
        if (!GooglePlayGamesCloud.m_bOnline)
            return false;

        string sData = GooglePlayGamesCloud.ReadSavedGame(SAVED_GAME);
        if (sData == null)
        {
            BalanceController.Instance.LoadGameData(false);
            return true;
        }

        // The field order must match SaveCloudData. The strings are base64-encoded, and base64
        // never contains ';', so control characters cannot break the split.
        string[] saFields = sData.Split(';');
        // Fills the shared LoadData object in place rather than a new instance.
        GameSyncData data = BalanceController.LoadData;
        // There is no catch here, so a missing or non-numeric field throws to the caller.
        data.iLevel = int.Parse(saFields[0], CultureInfo.InvariantCulture);
        data.iRev = int.Parse(saFields[1], CultureInfo.InvariantCulture);
        data.iReward = int.Parse(saFields[2], CultureInfo.InvariantCulture);
        data.iRandomBox = int.Parse(saFields[3], CultureInfo.InvariantCulture);
        data.Reward = long.Parse(saFields[4], CultureInfo.InvariantCulture);
        data.Players = Encoding.UTF8.GetString(Convert.FromBase64String(saFields[5]));
        data.QuestStep = Encoding.UTF8.GetString(Convert.FromBase64String(saFields[6]));
        data.Event = Encoding.UTF8.GetString(Convert.FromBase64String(saFields[7]));

        Debug.Log("Cloud data loaded (REV : " + data.iRev);
        BalanceController.Instance.LoadGameData(true);
        return true;
    }

    public bool SaveCloudData()
    {
        if (!GooglePlayGamesCloud.m_bOnline)
            return false;

        GameSyncData data = BalanceController.LoadData;
        // For example, level 3, REV 5, reward 0, 2 boxes and tick 0 give "3;5;0;2;0;" followed by
        // three base64 strings.
        string sData = string.Join(";",
            data.iLevel.ToString(CultureInfo.InvariantCulture),
            data.iRev.ToString(CultureInfo.InvariantCulture),
            data.iReward.ToString(CultureInfo.InvariantCulture),
            data.iRandomBox.ToString(CultureInfo.InvariantCulture),
            data.Reward.ToString(CultureInfo.InvariantCulture),
            Convert.ToBase64String(Encoding.UTF8.GetBytes(data.Players)),
            Convert.ToBase64String(Encoding.UTF8.GetBytes(data.QuestStep)),
            Convert.ToBase64String(Encoding.UTF8.GetBytes(data.Event)));

        // Returning true means the write was attempted. Its own result goes to ConfirmSync.
        BalanceController.Instance.ConfirmSync(GooglePlayGamesCloud.WriteSavedGame(SAVED_GAME, sData));
        return true;
    }
}
