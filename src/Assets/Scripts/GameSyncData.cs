/*
 * Holds the state that is also saved to the cloud, alongside the local EncryptedPlayerPrefs copy.
 * Initialize gives new-game values, SetState copies every field from another instance, and
 * UpdateToTable and UpdateFromTable mirror the fields under "_"-prefixed keys. Players and
 * QuestStep carry one character per avatar, and Event carries one per event.
 */
using System.Globalization;

/* 클라우드에도 저장되는 데이터. */
public class GameSyncData
{
    public int iLevel = 0;
    public int iRev = 0;
    public int iReward = 0;
    public int iRandomBox = 0;

    /* 다음 시간 보상을 받을 수 있는 Tick. */
    public long Reward = 0;

    /// <summary>
    /// A nonzero character marks that avatar as owned.
    /// </summary>
    public string Players = new string('\0', BalanceController.MAX_PLAYER);
    public string QuestStep = new string('\0', BalanceController.MAX_PLAYER);
    public string Event = new string('\0', BalanceController.MAX_EVENT);

    public void Initialize()
    {
        iLevel = 1;
        iRev = 0;
        iReward = 0;
        iRandomBox = 0;
        Reward = 0;

        // Gives a string of MAX_PLAYER characters that starts with '\x1' followed by nulls, so
        // only avatar 0 is owned.
        Players = '\x1' + new string('\0', BalanceController.MAX_PLAYER - 1);
        // Every avatar's quest step starts at 1.
        QuestStep = new string('\x1', BalanceController.MAX_PLAYER);
        Event = new string('\0', BalanceController.MAX_EVENT);
    }

    /// <summary>
    /// Strings are immutable, so sharing the references cannot let one instance change the other's
    /// text.
    /// </summary>
    public void SetState(GameSyncData data)
    {
        iLevel = data.iLevel;
        iRev = data.iRev;
        iReward = data.iReward;
        iRandomBox = data.iRandomBox;
        Reward = data.Reward;

        Players = data.Players;
        QuestStep = data.QuestStep;
        Event = data.Event;
    }

    public void UpdateToTable()
    {
        EncryptedPlayerPrefs.SetInt("_Level", iLevel);
        EncryptedPlayerPrefs.SetInt("_Rev", iRev);
        EncryptedPlayerPrefs.SetInt("_Reward", iReward);
        EncryptedPlayerPrefs.SetInt("_RandomBox", iRandomBox);
        EncryptedPlayerPrefs.SetString("_RewardTick", Reward.ToString(CultureInfo.InvariantCulture));

        EncryptedPlayerPrefs.SetString("_Players", Players);
        EncryptedPlayerPrefs.SetString("_QuestStep", QuestStep);
        EncryptedPlayerPrefs.SetString("_Event", Event);
    }

    public void UpdateFromTable()
    {
        // Int fields read 0 when absent, so iLevel becomes 0 rather than Initialize's 1.
        iLevel = EncryptedPlayerPrefs.GetInt("_Level");
        iRev = EncryptedPlayerPrefs.GetInt("_Rev");
        iReward = EncryptedPlayerPrefs.GetInt("_Reward");
        iRandomBox = EncryptedPlayerPrefs.GetInt("_RandomBox");
        Reward = long.Parse(EncryptedPlayerPrefs.GetString("_RewardTick", "0"), CultureInfo.InvariantCulture);

        // The current value is the default, so a missing key keeps whatever Initialize or SetState
        // last put there.
        Players = EncryptedPlayerPrefs.GetString("_Players", Players);
        QuestStep = EncryptedPlayerPrefs.GetString("_QuestStep", QuestStep);
        Event = EncryptedPlayerPrefs.GetString("_Event", Event);
    }
}
