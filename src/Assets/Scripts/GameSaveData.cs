/*
 * Holds device-only progress and settings. Each field is mirrored to EncryptedPlayerPrefs under a
 * fixed "_"-prefixed key: UpdateToTable writes all of them and UpdateFromTable reads them back.
 * Initialize resets progress to new-game values, and array sizes come from BalanceController's
 * MAX_STAGE, MAX_RANK and MAX_PLAYER.
 */
using System.Globalization;

/* 기기에만 저장되는 데이터. */
public class GameSaveData
{
    public bool m_bDisableBatterySave = false;
    public bool m_bSoundMuted = false;

    /// <summary>
    /// UpdateFromTable reads this field from "_LastSaveTick", but UpdateToTable never writes it.
    /// </summary>
    public long m_lLastSaveTick = 0;

    public int m_iSyncRev = 0;
    public int m_iSelectedPlayer = 0;
    public int m_iStars = 0;
    public int m_iTotalStars = 0;
    public int m_iGold = 0;
    public int m_iLastBonusStars = 0;
    public int m_iStamina = 0;
    public int m_iPlayCounts = 0;
    public int m_iUpgradeGold = 0;

    /// <summary>
    /// A ulong does not fit SetInt, so it is saved as an invariant string and parsed back with
    /// ulong.Parse.
    /// </summary>
    public ulong m_lExp = 0;

    /* 아바타마다 한 글자. */
    public string m_Equips = new string('\0', BalanceController.MAX_PLAYER);

    /// <summary>
    /// Indexed by stage, then by rank, and paired cell by cell with m_iHighScorePlayer.
    /// </summary>
    public ulong[,] m_lHighScores = new ulong[BalanceController.MAX_STAGE, BalanceController.MAX_RANK];
    public int[,] m_iHighScorePlayer = new int[BalanceController.MAX_STAGE, BalanceController.MAX_RANK];
    public int[] m_iQuestValue = new int[BalanceController.MAX_PLAYER];

    /// <summary>
    /// Resets progress only. The battery-save and sound flags are left unchanged, so settings
    /// survive a reset.
    /// </summary>
    public void Initialize()
    {
        m_lLastSaveTick = 0;

        m_iSyncRev = 0;
        m_iSelectedPlayer = 0;
        m_iStars = 0;
        m_iTotalStars = 0;
        m_iGold = 0;
        m_iLastBonusStars = 0;
        // A new game starts with full stamina rather than the field default of 0.
        m_iStamina = BalanceController.MAX_STAMINA;
        m_iPlayCounts = 0;
        m_iUpgradeGold = 0;

        m_lExp = 0;

        m_Equips = new string('\0', BalanceController.MAX_PLAYER);

        // Array.Clear zeroes every element, including the cells of both 2-D arrays.
        System.Array.Clear(m_lHighScores);
        System.Array.Clear(m_iHighScorePlayer);
        System.Array.Clear(m_iQuestValue);
    }

    public void UpdateToTable()
    {
        // Booleans are saved as 1 or 0. UpdateFromTable treats any nonzero value as true.
        EncryptedPlayerPrefs.SetInt("_DisableBatterySave", m_bDisableBatterySave ? 1 : 0);
        EncryptedPlayerPrefs.SetInt("_SoundMuted", m_bSoundMuted ? 1 : 0);

        /* "_LastSaveTick" 은 BalanceController.UpdateSaveDate() 가 저장한다. */

        EncryptedPlayerPrefs.SetInt("_SyncRev", m_iSyncRev);
        EncryptedPlayerPrefs.SetInt("_SelectedPlayer", m_iSelectedPlayer);
        EncryptedPlayerPrefs.SetInt("_Stars", m_iStars);
        EncryptedPlayerPrefs.SetInt("_TotalStars", m_iTotalStars);
        EncryptedPlayerPrefs.SetInt("_Gold", m_iGold);
        EncryptedPlayerPrefs.SetInt("_LastBonusStars", m_iLastBonusStars);
        EncryptedPlayerPrefs.SetInt("_Stamina", m_iStamina);
        EncryptedPlayerPrefs.SetInt("_PlayCounts", m_iPlayCounts);
        EncryptedPlayerPrefs.SetInt("_UpgradeGold", m_iUpgradeGold);

        EncryptedPlayerPrefs.SetString("_Exp", m_lExp.ToString(CultureInfo.InvariantCulture));
        EncryptedPlayerPrefs.SetString("_Equips", m_Equips);

        // Writes one score key and one player key per cell. For example, stage 2, rank 0 becomes
        // "_HighScore2_0" and "_HighScorePlayer2_0".
        for (int i = 0; i < BalanceController.MAX_STAGE; ++i)
        {
            for (int j = 0; j < BalanceController.MAX_RANK; ++j)
            {
                EncryptedPlayerPrefs.SetString("_HighScore" + i + "_" + j, m_lHighScores[i, j].ToString(CultureInfo.InvariantCulture));
                EncryptedPlayerPrefs.SetInt("_HighScorePlayer" + i + "_" + j, m_iHighScorePlayer[i, j]);
            }
        }

        for (int i = 0; i < BalanceController.MAX_PLAYER; ++i)
            EncryptedPlayerPrefs.SetInt("_Quest" + i, m_iQuestValue[i]);
    }

    public void UpdateFromTable()
    {
        m_bDisableBatterySave = EncryptedPlayerPrefs.GetInt("_DisableBatterySave") != 0;
        m_bSoundMuted = EncryptedPlayerPrefs.GetInt("_SoundMuted") != 0;

        // A missing key reads "0" and becomes 0. Stored text that is not an integer makes
        // long.Parse throw to the caller.
        m_lLastSaveTick = long.Parse(EncryptedPlayerPrefs.GetString("_LastSaveTick", "0"), CultureInfo.InvariantCulture);

        // GetInt gives 0 for absent keys, so these fields become 0 rather than Initialize's
        // values, and stamina reads 0 when nothing was stored.
        m_iSyncRev = EncryptedPlayerPrefs.GetInt("_SyncRev");
        m_iSelectedPlayer = EncryptedPlayerPrefs.GetInt("_SelectedPlayer");
        m_iStars = EncryptedPlayerPrefs.GetInt("_Stars");
        m_iTotalStars = EncryptedPlayerPrefs.GetInt("_TotalStars");
        m_iGold = EncryptedPlayerPrefs.GetInt("_Gold");
        m_iLastBonusStars = EncryptedPlayerPrefs.GetInt("_LastBonusStars");
        m_iStamina = EncryptedPlayerPrefs.GetInt("_Stamina");
        m_iPlayCounts = EncryptedPlayerPrefs.GetInt("_PlayCounts");
        m_iUpgradeGold = EncryptedPlayerPrefs.GetInt("_UpgradeGold");

        m_lExp = ulong.Parse(EncryptedPlayerPrefs.GetString("_Exp", "0"), CultureInfo.InvariantCulture);
        // The current string is passed as the default, so the equips are kept when "_Equips" is
        // absent.
        m_Equips = EncryptedPlayerPrefs.GetString("_Equips", m_Equips);

        for (int i = 0; i < BalanceController.MAX_STAGE; ++i)
        {
            for (int j = 0; j < BalanceController.MAX_RANK; ++j)
            {
                // Same parse rule as the tick above: absent keys give 0, and non-numeric text
                // throws.
                m_lHighScores[i, j] = ulong.Parse(EncryptedPlayerPrefs.GetString("_HighScore" + i + "_" + j, "0"), CultureInfo.InvariantCulture);
                m_iHighScorePlayer[i, j] = EncryptedPlayerPrefs.GetInt("_HighScorePlayer" + i + "_" + j);
            }
        }

        for (int i = 0; i < BalanceController.MAX_PLAYER; ++i)
            m_iQuestValue[i] = EncryptedPlayerPrefs.GetInt("_Quest" + i);
    }
}
