/*
 * Holds the player's progress and economy in one scene-wide component: stamina, gold, stars,
 * experience, owned characters with their rank and equipment, quests, events and high scores, plus
 * the handshake that reconciles local progress with a cloud copy. Awake loads the persisted data
 * and mirrors the per-character strings of GameSyncData and GameSaveData into char arrays.
 * Mutators edit those arrays or the save objects, and UpdateSaveDate or the Sync*Data writers fold
 * the arrays back into strings before persisting. Update drives the hourly stamina tick, the
 * deferred PlayerPrefs flush and the cloud timeout. Cloud sync is a small state machine:
 * GoogleSyncDataWithCloud starts a load or a store, LoadGameData or ConfirmSync resolve it by
 * comparing revision counters, and DiscoverRewardScene then refreshes whichever screen asked.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

public class BalanceController : MonoBehaviour
{
    /// <summary>
    /// Cached singleton, filled lazily by the Instance getter below.
    /// </summary>
    private static BalanceController instance;

    /// <summary>
    /// Returns the scene's BalanceController, searching the scene once and creating a new
    /// GameObject that carries one if none exists. The `!instance` test uses Unity's object truth
    /// check, so a destroyed component also counts as missing and is replaced.
    /// </summary>
    public static BalanceController Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(BalanceController)) as BalanceController;

                if (!instance)
                {
                    var obj = new GameObject();
                    obj.name = "BalanceController";
                    instance = obj.AddComponent(typeof(BalanceController)) as BalanceController;
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Each of these static shortcuts goes through Instance, so the first access may itself create
    /// the controller.
    /// </summary>
    public static GameSaveData SaveData
    {
        get { return Instance.m_SaveData; }
    }

    public static GameSyncData SyncData
    {
        get { return Instance.m_SyncData; }
    }

    public static GameSyncData LoadData
    {
        get { return Instance.m_LoadData; }
    }

    /// <summary>
    /// MAX_LEVEL caps iLevel in SyncExpTime, which also reads LevelScript's level table at index
    /// MAX_LEVEL, so that table must have at least MAX_LEVEL + 1 entries.
    /// </summary>
    public static int MAX_LEVEL = 15;
    /// <summary>
    /// Experience is clamped to MAX_EXP before level-ups are counted.
    /// </summary>
    public static ulong MAX_EXP = 100000;
    public static ulong MAX_COIN = 1000000000;

    /// <summary>
    /// MAX_GOLD caps m_iGold in SyncCoin, and MAX_UPGRADE_GOLD caps m_iUpgradeGold in AddGold.
    /// </summary>
    public static int MAX_GOLD = 99999999;
    public static int MAX_UPGRADE_GOLD = 99999999;
    /// <summary>
    /// Stamina has two ceilings: the hourly tick from Update may fill up to MAX_FULL_STAMINA, while
    /// offline regeneration in RegenStamina and the non-full branch of SyncStaminaTimingCheck stop
    /// at MAX_STAMINA.
    /// </summary>
    public static int MAX_FULL_STAMINA = 500;
    public static int MAX_STAMINA = 20;
    /// <summary>
    /// MAX_STAR caps the spendable m_iStars; m_iTotalStars is never capped. MAX_STAGE is the upper
    /// bound on the stage index accepted by AddStar and SyncLifeTime.
    /// </summary>
    public static int MAX_STAR = 9999;
    public static int MAX_STAGE = 10;

    /// <summary>
    /// MAX_PLAYER is the length of the players, equips and quests char arrays and of the strings
    /// they are serialized into; MAX_EVENT plays the same role for events.
    /// </summary>
    public static int MAX_PLAYER = 30;
    public static int MAX_EQUIPMENT = 30;
    /// <summary>
    /// MAX_RANK is the number of high-score slots kept per stage in SyncLifeTime.
    /// </summary>
    public static int MAX_RANK = 3;
    public static int MAX_QUEST = 30;
    public static int MAX_EVENT = 10;
    /// <summary>
    /// Added once per elapsed clock hour, both by the online hourly tick and by offline
    /// regeneration.
    /// </summary>
    public static int REGEN_STAMINA_PER_HOUR = 5;

    public static int[] COST_STAR_GACHA_1 = new int[] { 
        4400, 4600, 4800, 5100, 5200,
        5400, 5600, 5800, 6100, 6200,
        4700, 4900, 5100, 5300, 5500,
        5700, 5900, 6100, 6300, 6500,
        5100, 5200, 5400, 5600, 5800,
        6000, 6200, 6400, 6600, 6800};

    /// <summary>
    /// Indexed by character; ExchangeStarPrice reads the star cost from here.
    /// </summary>
    public static int[] COST_STAR_UPGRADE = new int[MAX_PLAYER];

    /// <summary>
    /// MIN_STARS_BONUS is the amount SpendStar removes and the step by which IncreaseDailyStar
    /// advances its marker.
    /// </summary>
    public static int MIN_STARS_BONUS = 1000;
    public static int COST_PER_PLAY = 10;

    /// <summary>
    /// Quests per character; the quest table entries for character i sit at i * QUEST_STEPS through
    /// i * QUEST_STEPS + 9.
    /// </summary>
    private const int QUEST_STEPS = 10;

    static BalanceController()
    {
        COST_STAR_UPGRADE[1] = 1300;
    }

    /* 저장되는 변수들. */
    public GameSaveData m_SaveData = null;

    /// <summary>
    /// m_SyncData is the local progress shared with the cloud. m_LoadData is the copy exchanged
    /// with it: stores first copy m_SyncData into it, and LoadGameData reads its iRev as the cloud
    /// revision and copies it over m_SyncData when the cloud wins.
    /// </summary>
    public GameSyncData m_SyncData = null;
    public GameSyncData m_LoadData = null;

    public UsedCouponList m_UsedCouponList = null;

    /// <summary>
    /// Records which request started the current sync, so DiscoverRewardScene can refresh the
    /// matching screen once the sync resolves.
    /// </summary>
    public enum SYNC_TYPE
    {
        NONE = 0,
        GAME_START = 1,
        RANDOM_BOX,
        TIME_REWARD,
        BUY_AVATAR,
        UPGRADE_AVATAR,
        GET_NEW_PLAYER
    }
    public SYNC_TYPE m_eSyncType = SYNC_TYPE.NONE;

    public struct InappItemData
    {
        public string sProduct;
        public int iGold;
    }
    public List<InappItemData> m_saInappItem = new List<InappItemData>();

    public GoogleIAB m_GoogleIAB = null;
    public AppleIAB m_AppleIAB = null;

    /// <summary>
    /// PENDING_LOAD and PENDING_STORE are the only states UpdateSyncTimer times out. While the
    /// status is LOAD_FAILED, LoadGameData and ConfirmSync drop late callbacks.
    /// </summary>
    public enum SYNC_STATUS
    {
        IDLE = 0,
        PENDING_LOAD,
        PENDING_STORE,
        LOAD_FAILED,
        STORE_FAILED,
        LOAD_SUCCEDED
    }
    public SYNC_STATUS m_eSyncStatus = SYNC_STATUS.IDLE;

    /// <summary>
    /// Bit flags. A character's equipment value ORs them together, so 15 means all four pieces are
    /// owned and 0 means none.
    /// </summary>
    public enum EQUIPMENTS
    {
        NONE = 0,
        HAT = 1,
        SHOES = 2,
        GLOVES = 4,
        ARMOR = 8
    }

    /// <summary>
    /// Cached owned-character count for SumupOwnedStars. Zero means "not computed yet"; Start and
    /// LevelupPlayer reset it so it is recounted.
    /// </summary>
    private int m_iHaveStarCounts = 0;
    /// <summary>
    /// UTC time in ticks, read at Start or on resume. Adding m_fTickTimer (seconds elapsed since
    /// then) gives the current time without querying InternetTime every frame.
    /// </summary>
    long m_lCurrentTick = 0;
    float m_fTickTimer = 0.0f;
    private long m_lLastCheckTick = 0;

    /// <summary>
    /// Avatar index lists. Names ending in 8 hold SPECIAL8 avatars and the others hold CITY
    /// avatars; "All" lists ignore ownership, plain lists hold owned avatars, and "Not" lists hold
    /// unowned ones.
    /// </summary>
    private List<int> m_baCandidates = new List<int>();
    private List<int> m_baAllStages = new List<int>();
    private List<int> m_baAllStages8 = new List<int>();
    private List<int> m_baStages = new List<int>();
    private List<int> m_baStages8 = new List<int>();
    private List<int> m_baNotStages = new List<int>();
    private List<int> m_baNotStages8 = new List<int>();

    /// <summary>
    /// Deferred flush: setting m_bNeedSave with a zero timer makes the next Update call
    /// PlayerPrefs.Save once, however many writes happened during the frame.
    /// </summary>
    private bool m_bNeedSave = false;
    private float m_fSaveTimer = 0.0f;

    float m_fGoldMagnetTimer = 0.0f;
    /// <summary>
    /// Seconds until the next top of the UTC hour; when it reaches zero, Update grants the hourly
    /// stamina.
    /// </summary>
    public float m_fChangeTitleTimer = 0.0f;

    public bool m_bColorQuestNone = false;
    public bool m_bDidReceiveBalance = false;
    public bool m_bColorLeftTimeNone = false;
    public bool m_bRewardNotified = false;

    /* 실시간 동기화되지 않고 객체별로 처리되는 변수들 */
    private char[] m_aPlayers;
    /// <summary>
    /// Per-character value: 0 means not owned, 1 means owned, and 2 to 4 are the higher ranks set
    /// by LevelupEquip. GetSumupStars adds these values up directly.
    /// </summary>
    public char[] m_baPlayers
    {
        get { return m_aPlayers; }
        set { m_aPlayers = value; }
    }

    private char[] m_aEquips;
    /// <summary>
    /// Per-character OR of EQUIPMENTS flags, stored as a char.
    /// </summary>
    public char[] m_baEquips
    {
        get { return m_aEquips; }
        set { m_aEquips = value; }
    }

    private char[] m_aQuests;
    /// <summary>
    /// Per-character quest progress stored as 1 + step, so a never-set entry (0) reads as -1 from
    /// SyncQuestStep.
    /// </summary>
    public char[] m_baQuests
    {
        get { return m_aQuests; }
        set { m_aQuests = value; }
    }

    private char[] m_aEvents;
    /// <summary>
    /// Per-event flag: '\x1' means unlocked and '\0' means locked.
    /// </summary>
    public char[] m_baEvents
    {
        get { return m_aEvents; }
        set { m_aEvents = value; }
    }

    private bool moneyChanged;
    /// <summary>
    /// Cleared at the start of every Update, so readers see it true only until the next frame
    /// begins.
    /// </summary>
    public bool m_bMoneyChanged
    {
        get { return moneyChanged; }
        set { moneyChanged = value; }
    }

    private bool hasPiggyBank;
    public bool m_bHasPiggyBank
    {
        get { return hasPiggyBank; }
        set { hasPiggyBank = value; }
    }

    private int unlockPlayer;
    /// <summary>
    /// Character index shown by the GET_NEW_PLAYER popup in DiscoverRewardScene.
    /// </summary>
    public int m_iUnlockPlayer
    {
        get { return unlockPlayer; }
        set { unlockPlayer = value; }
    }

    private float syncTimer;
    /// <summary>
    /// Seconds since the current load or store began; UpdateSyncTimer fails the request once this
    /// passes 5.
    /// </summary>
    public float m_fSyncTimer
    {
        get { return syncTimer; }
        set { syncTimer = value; }
    }

    /// <summary>
    /// The order here matters. The char arrays must exist before GetSavedDate copies the persisted
    /// strings into them, and a level still at 0 after loading marks a first run, which receives
    /// fresh default data.
    /// </summary>
    void Awake()
    {
        // The key table is filled only while it is null, so a later controller does not replace
        // it.
        if (EncryptedPlayerPrefs.skeys == null)
        {
            EncryptedPlayerPrefs.skeys = new string[5];

            EncryptedPlayerPrefs.skeys[0] = "_SaveData";

            EncryptedPlayerPrefs.skeys[1] = "_SyncData";

            EncryptedPlayerPrefs.skeys[2] = "_UsedCouponId";
            EncryptedPlayerPrefs.skeys[3] = "_UpgradeGold";
            EncryptedPlayerPrefs.skeys[4] = "_FacebookLikeBalanceId";
        }

        m_SaveData = new GameSaveData();
        m_SyncData = new GameSyncData();
        m_LoadData = new GameSyncData();
        m_UsedCouponList = new UsedCouponList();

        m_baPlayers = new char[MAX_PLAYER];
        m_baEquips = new char[MAX_PLAYER];
        m_baQuests = new char[MAX_PLAYER];
        m_baEvents = new char[MAX_EVENT];

        m_fGoldMagnetTimer = 0.0f;
        m_bHasPiggyBank = false;

        GetSavedDate();

        // iLevel remains 0 when no synced progress was found, and that is treated as a new
        // install.
        if (m_SyncData.iLevel == 0)
        {
            if (ScriptTool.m_bOverride)
                ScriptTool.SetLanguage();

            m_SaveData.m_bDisableBatterySave = false;
            m_SaveData.m_bSoundMuted = false;

            SetInitialData();
        }

        CRC32.Initialize();
    }

    /// <summary>
    /// Reads the real time, applies the offline gap since the last save, builds the avatar lists
    /// and team ranking, shows the stage, and finally starts the GAME_START cloud load.
    /// </summary>
    void Start()
    {
        m_lCurrentTick = InternetTime.UTCGetTime().Ticks;
        Debug.Log("BalanceController.Start() Tick : " + m_lCurrentTick);

        // Must come after m_lCurrentTick is set, because CheckLastSavedTick returns early while
        // that value is 0.
        CheckLastSavedTick();
        SetStaminaTimeCheck();
        // GetGachaCharacter divides by the number of stage avatars this finds, so these lists must
        // be built before any draw.
        BuildStageLists();
        UpdateLeaderBoardStar();

        m_fTickTimer = 0.0f;
        // Forces SumupOwnedStars to recount on its next call.
        m_iHaveStarCounts = 0;

        MainController.GetInstance().ApplyRegenStamina();
        PlayerController.GetInstance().CreatePlayer(m_SaveData.m_iSelectedPlayer);

        MainController.GetInstance().InitStage(false);

        m_eSyncStatus = SYNC_STATUS.IDLE;
        m_eSyncType = SYNC_TYPE.NONE;

        InitCloudSync();
    }

    /// <summary>
    /// On pause, the estimated current time is stored as the last save tick and folded into
    /// m_lCurrentTick. On resume, a fresh time is fetched and the gap since that tick is applied.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Example: a tick of 1,000,000,000 with 2.5 s on the timer gives 1,000,000,000 +
            // 25,000,000, since TimeSpan.TicksPerSecond is 10,000,000.
            m_SaveData.m_lLastSaveTick = m_lCurrentTick + (long)(m_fTickTimer * System.TimeSpan.TicksPerSecond);

            m_lCurrentTick = m_SaveData.m_lLastSaveTick;
            m_fTickTimer = 0.0f;
        }
        else
        {
            m_lCurrentTick = InternetTime.UTCGetTime().Ticks;
            m_fTickTimer = 0.0f;

            CheckLastSavedTick();
        }
    }

    /// <summary>
    /// Only an idle sync is reopened, so a reconnect cannot start a second request while one is
    /// pending or while the status is a failed state.
    /// </summary>
    public void OnInternetConnected(bool bConnected)
    {
        if (!bConnected)
            return;

        // cloud save state check
        if (m_eSyncStatus == SYNC_STATUS.IDLE)
            GoogleSyncDataWithCloud(SYNC_TYPE.NONE);
    }

    void Update()
    {
        m_bMoneyChanged = false;

        // The frame timer runs only once a real time has been read.
        if (m_lCurrentTick > 0)
            m_fTickTimer += Time.deltaTime;

        // Example: at 14:45:30 UTC, SetStaminaTimeCheck sets 870 s, so this branch runs at 15:00
        // and then rearms itself for 16:00.
        m_fChangeTitleTimer -= Time.deltaTime;
        if (m_fChangeTitleTimer <= 0.0f)
        {
            // The hourly tick uses the full ceiling (MAX_FULL_STAMINA); afterwards the active
            // scene is asked to redraw its stamina display.
            SyncStaminaTimingCheck(REGEN_STAMINA_PER_HOUR, true);

            SetStaminaTimeCheck();

            if (SceneController.GetInstance().m_eSceneMode == SceneController.SCENE_MODE.SCENE_TITLE)
            {
                MainController.GetInstance().ApplyRegenStamina();
            }
            else if (SceneController.GetInstance().m_eSceneMode == SceneController.SCENE_MODE.SCENE_SELECT)
            {
                SelectController.GetInstance().UpdateSelectScene(true);
            }
            else if (SceneController.GetInstance().m_eSceneMode == SceneController.SCENE_MODE.SCENE_RANDOMBOX)
            {
                RandomboxController.GetInstance().ApplyRegenStaminaAtRandombox();
            }
            else if (SceneController.GetInstance().m_eSceneMode == SceneController.SCENE_MODE.SCENE_REWARD)
            {
                RewardController.GetInstance().ApplyRegenStaminaAtReward();
            }
            else if (SceneController.GetInstance().m_eSceneMode == SceneController.SCENE_MODE.SCENE_CITYMAP)
            {
                MainController.GetInstance().ApplyRegenStamina();
                CityMapController.GetInstance().ApplyCityStaminaFull();
            }
        }

        // The gold magnet counts down in real time and stops at 0.
        if (m_fGoldMagnetTimer > 0.0f)
            m_fGoldMagnetTimer = Mathf.Max(m_fGoldMagnetTimer - Time.deltaTime, 0.0f);

        if (m_bNeedSave)
        {
            m_fSaveTimer -= Time.deltaTime;

            if (m_fSaveTimer <= 0.0f)
            {
                PlayerPrefs.Save();
                m_fSaveTimer = 0.0f;
                m_bNeedSave = false;
            }
        }

        UpdateSyncTimer();
    }

    /// <summary>
    /// Applies the time gap since the last save: the gold magnet loses the elapsed seconds, and
    /// RegenStamina grants hourly stamina. Nothing happens if either time is missing or if the
    /// current time is not later than the saved one.
    /// </summary>
    void CheckLastSavedTick()
    {
        if (m_lCurrentTick == 0 || m_SaveData.m_lLastSaveTick == 0)
            return;

        if (m_lCurrentTick <= m_SaveData.m_lLastSaveTick)
            return;

        // Whole seconds, through integer division: a gap of 900,000,000 ticks gives 90, so a 120 s
        // magnet drops to 30.
        long seconds = (m_lCurrentTick - m_SaveData.m_lLastSaveTick) / System.TimeSpan.TicksPerSecond;

        if (m_fGoldMagnetTimer > 0.0f)
            m_fGoldMagnetTimer = Mathf.Max(m_fGoldMagnetTimer - seconds, 0.0f);

        RegenStamina();
    }

    /// <summary>
    /// Resets both save objects to their defaults, refreshes the char arrays from them, then writes
    /// the arrays back and persists everything, so the arrays and the strings agree.
    /// </summary>
    public void SetInitialData()
    {
        m_SaveData.Initialize();
        m_SyncData.Initialize();

        // These must run before SyncQuestData and SyncEventData, which rebuild the strings from
        // the arrays; otherwise stale array contents would overwrite the fresh defaults.
        SaveSyncTimingCheckNumbers();
        SaveSyncQuestNumbers();
        SaveSyncEventData();

        m_fGoldMagnetTimer = 0.0f;

        // The last save tick becomes the current tick. When called from Awake that tick is still
        // 0, so CheckLastSavedTick skips offline regeneration for this data.
        m_SaveData.m_lLastSaveTick = m_lCurrentTick;

        SyncQuestData();
        SyncEventData();

        UpdateSaveDate(true, true);
        SumupNotOwnedCharacterType();

        m_bDidReceiveBalance = false;
    }

    /// <summary>
    /// Wipes progress and zeroes every per-character "_Quest" key. It then raises the sync
    /// revision, copies the wiped state into m_LoadData and starts a cloud store with a fresh
    /// timer, before recreating character 0.
    /// </summary>
    public void ResetProgress()
    {
        SetInitialData();

        for (int i = 0; i < MAX_PLAYER; ++i)
            EncryptedPlayerPrefs.SetInt("_Quest" + i, 0);

        UpdateSaveDate(true, true);
        IncreaseSyncRev();
        m_LoadData.SetState(m_SyncData);

        m_eSyncStatus = SYNC_STATUS.PENDING_STORE;

        m_fSyncTimer = 0.0f;
        GooglePlayController.GetInstance().SaveCloudData();

        PlayerController.GetInstance().CreatePlayer(0);
    }

    /// <summary>
    /// Loads persisted state. Sync data is always loaded, and save data only when a level was
    /// recorded. The strings are then mirrored into the char arrays, the gold magnet and language
    /// are restored, and the not-owned lists are rebuilt.
    /// </summary>
    public void GetSavedDate()
    {
        m_SyncData.UpdateFromTable();

        if (m_SyncData.iLevel > 0)
            m_SaveData.UpdateFromTable();

        SaveSyncTimingCheckNumbers();
        SaveSyncQuestNumbers();
        SaveSyncEventData();

        m_fGoldMagnetTimer = EncryptedPlayerPrefs.GetFloat("_GoldMagnet");

        // A missing last save tick takes the current tick, which is still 0 when this runs from
        // Awake.
        if (m_SaveData.m_lLastSaveTick == 0)
        {
            m_SaveData.m_lLastSaveTick = m_lCurrentTick;
        }

        // English is set first as a baseline. A saved language then replaces it, or ScriptTool
        // picks one itself when none was saved.
        ScriptTool.SetLanguage(LANGUAGES.ENGLISH);

        int savedLanguage = EncryptedPlayerPrefs.GetInt("_Language", (int)LANGUAGES.UNSET);
        if (savedLanguage == (int)LANGUAGES.UNSET)
        {
            Debug.Log("PlayerPrefs.GetInt(_Language) ");

            ScriptTool.SetLanguage();
        }
        else
        {
            ScriptTool.SetLanguage((LANGUAGES)savedLanguage);
        }

        SumupNotOwnedCharacterType();

        // The piggy bank flag follows ownership of character 1, the same rule LevelupPlayer
        // applies when unlocking that character.
        if (m_baPlayers[1] != '\0')
        {
            m_bHasPiggyBank = true;
        }
        else
        {
            m_bHasPiggyBank = false;
        }
    }

    public void IncreaseSyncRev()
    {
        m_SyncData.iRev++;
    }

    /// <summary>
    /// With bSyncData, the players and equips arrays are first folded back into strings and the
    /// sync data is written. Save data, the estimated current tick, the magnet timer and, unless
    /// overridden, the language are always written. bImmediate only schedules the disk flush for
    /// the next Update.
    /// </summary>
    public void UpdateSaveDate(bool bImmediate = true, bool bSyncData = false)
    {
        if (bSyncData)
        {
            SaveSyncEquipData();

            m_SyncData.UpdateToTable();
        }

        m_SaveData.UpdateToTable();

        // Stored as a decimal string of ticks, using the same estimate as OnApplicationPause.
        EncryptedPlayerPrefs.SetString("_LastSaveTick", (m_lCurrentTick + (long)(m_fTickTimer * System.TimeSpan.TicksPerSecond)).ToString());

        EncryptedPlayerPrefs.SetFloat("_GoldMagnet", m_fGoldMagnetTimer);

        if (!ScriptTool.m_bOverride)
            EncryptedPlayerPrefs.SetInt("_Language", (int)ScriptTool.m_eLanguage);

        if (bImmediate)
        {
            m_bNeedSave = true;
            m_fSaveTimer = 0.0f;
        }
    }

    /// <summary>
    /// Folds the quest array into QuestStep and writes the sync data, optionally scheduling a
    /// flush.
    /// </summary>
    public void UpdateSyncData(int index, bool bImmediate = true)
    {
        SyncQuestData();
        m_SyncData.UpdateToTable();

        if (bImmediate)
        {
            m_bNeedSave = true;
            m_fSaveTimer = 0.0f;
        }
    }

    /// <summary>
    /// Folds the event array into the Event string and writes the sync data, optionally scheduling
    /// a flush.
    /// </summary>
    public void UpdateEventData(bool bImmediate = true)
    {
        SyncEventData();
        m_SyncData.UpdateToTable();

        if (bImmediate)
        {
            m_bNeedSave = true;
            m_fSaveTimer = 0.0f;
        }
    }

    /// <summary>
    /// Chooses between a load and a store. GAME_START, or an m_LoadData revision of 0, starts a
    /// load; otherwise the local state is copied and stored. Either way the 5 s timer restarts, and
    /// if GooglePlayController refuses the call, the request fails at once and the requesting
    /// screen is refreshed.
    /// </summary>
    public void GoogleSyncDataWithCloud(SYNC_TYPE eSyncType)
    {
        m_eSyncType = eSyncType;

        if (eSyncType == SYNC_TYPE.GAME_START || m_LoadData.iRev == 0)
        {
            m_eSyncStatus = SYNC_STATUS.PENDING_LOAD;
            m_fSyncTimer = 0.0f;
            if (!GooglePlayController.GetInstance().LoadCloudData())
            {
                m_eSyncStatus = SYNC_STATUS.LOAD_FAILED;
                Debug.Log("No internet connection.");
                DiscoverRewardScene(false);
            }
            return;
        }

        m_LoadData.SetState(m_SyncData);

        m_eSyncStatus = SYNC_STATUS.PENDING_STORE;
        m_fSyncTimer = 0.0f;

        if (!GooglePlayController.GetInstance().SaveCloudData())
        {
            m_eSyncStatus = SYNC_STATUS.STORE_FAILED;
            Debug.Log("No internet connection.");
            DiscoverRewardScene(false);
        }
    }

    /// <summary>
    /// Example: a store still pending after 5 s of accumulated frame time triggers OnTimeoutEvent.
    /// </summary>
    private void UpdateSyncTimer()
    {
        if (m_eSyncStatus == SYNC_STATUS.PENDING_LOAD || m_eSyncStatus == SYNC_STATUS.PENDING_STORE)
        {
            m_fSyncTimer += Time.deltaTime;

            if (m_fSyncTimer > 5.0f)
                OnTimeoutEvent();
        }
    }

    /// <summary>
    /// Every timeout, whether for a load or a store, ends in LOAD_FAILED, and that state makes
    /// later LoadGameData and ConfirmSync calls return early.
    /// </summary>
    private void OnTimeoutEvent()
    {
        Debug.Log("OnTimeoutEvent() (REV : " + m_SyncData.iRev);

        m_eSyncStatus = SYNC_STATUS.LOAD_FAILED;

        DiscoverRewardScene(false);
    }

    /// <summary>
    /// Refreshes the screen tied to m_eSyncType and then clears the type. For GAME_START, if
    /// InitStage(true) returns true the method returns before the clear, so the type remains
    /// GAME_START.
    /// </summary>
    private void DiscoverRewardScene(bool bStored)
    {
        switch (m_eSyncType)
        {
            case SYNC_TYPE.GAME_START:
                {
                    if (MainController.GetInstance().InitStage(true))
                        return;
                    break;
                }

            case SYNC_TYPE.RANDOM_BOX:
                {
                    RandomboxController.GetInstance().UpdateStockInfo();
                    break;
                }

            case SYNC_TYPE.TIME_REWARD:
                {
                    TimeRewardController.GetInstance().UpdateStockInfo();
                    break;
                }

            // The purchase flow depends on the active scene: from the select scene it opens the
            // reward scene, from the reward scene it refreshes the avatar selection, and elsewhere
            // it only closes the popup.
            case SYNC_TYPE.BUY_AVATAR:
                {
                    if (SceneController.GetInstance().m_eSceneMode == SceneController.SCENE_MODE.SCENE_SELECT)
                    {
                        PopupController.GetInstance().PopupOpen(false, true);
                        RewardController.GetInstance().OpenRewardScene(false);
                        SceneController.GetInstance().ChangeStateRewardScene();
                    }
                    else if (SceneController.GetInstance().m_eSceneMode == SceneController.SCENE_MODE.SCENE_REWARD)
                    {
                        PopupController.GetInstance().PopupOpen(false, true);
                        SelectController.GetInstance().UpdateSelectAvatar(true);
                    }
                    else
                    {
                        PopupController.GetInstance().PopupOpen(false, false);
                    }
                    break;
                }

            case SYNC_TYPE.UPGRADE_AVATAR:
                {
                    SelectController.GetInstance().UpdateUpgradeScene();
                    break;
                }

            case SYNC_TYPE.GET_NEW_PLAYER:
                {
                    PopupController.GetInstance().PopupOpen(false, false);
                    PopupController.GetInstance().PopOpenNewPlayer(PopupController.POPUP.NEW_PLAYER, m_iUnlockPlayer, null);
                    break;
                }

        }

        m_eSyncType = SYNC_TYPE.NONE;
    }

    /// <summary>
    /// Resolves a load using three revisions: m_SaveData.m_iSyncRev is the last revision known to
    /// be in sync, m_SyncData.iRev is the local revision, and m_LoadData.iRev is the cloud's.
    /// </summary>
    public void LoadGameData(bool bLoaded)
    {
        if (m_eSyncStatus == SYNC_STATUS.LOAD_FAILED)
        {
            Debug.Log("Reject: Timed out (REV : " + m_SyncData.iRev);
            return;
        }

        if (bLoaded)
        {
            // && binds tighter than ||, so the cloud overwrites local when nothing was ever
            // synced, or when the cloud is ahead of both the last sync and local. Example: sync 4,
            // local 4, cloud 6 overwrites; sync 4, local 7, cloud 6 falls to the next branch and
            // stores local.
            if (m_SaveData.m_iSyncRev == 0 || m_SaveData.m_iSyncRev < m_LoadData.iRev && m_SyncData.iRev < m_LoadData.iRev)
            {
                Debug.Log("Overwrite local data with the cloud (REV : " + m_SyncData.iRev);
                m_SyncData.SetState(m_LoadData);

                // After SetState, the char arrays are refreshed from the new strings before
                // anything writes them back, so stale local arrays cannot overwrite the cloud
                // values.
                SaveSyncTimingCheckNumbers();
                SaveSyncQuestNumbers();
                SaveSyncEventData();

                m_eSyncStatus = SYNC_STATUS.LOAD_SUCCEDED;
                Debug.Log("Load succeded (REV : " + m_SyncData.iRev);

                // The adopted revision becomes the last synced one, so the next load compares
                // against it.
                m_SaveData.m_iSyncRev = m_SyncData.iRev;

                SyncQuestData();
                SyncEventData();

                UpdateSaveDate(true, true);
                SumupNotOwnedCharacterType();
                UpdateLeaderBoardStar();

                DiscoverRewardScene(true);
            }
            else if (m_SaveData.m_iSyncRev < m_LoadData.iRev && m_SyncData.iRev >= m_LoadData.iRev)
            {
                Debug.Log("Local data is newer, start storing (REV : " + m_SyncData.iRev);
                StartStoreToCloud();
            }
            else if (m_SaveData.m_iSyncRev > m_LoadData.iRev)
            {
                Debug.Log("Cloud data is older than the last sync (SYNC REV : " + m_SaveData.m_iSyncRev + ", CLOUD REV : " + m_LoadData.iRev);
            }
            else if (m_SaveData.m_iSyncRev == m_LoadData.iRev)
            {
                if (m_SyncData.iRev == m_LoadData.iRev)
                {
                    m_eSyncStatus = SYNC_STATUS.IDLE;
                    Debug.Log("Already synchronized (REV : " + m_SyncData.iRev);
                    DiscoverRewardScene(true);
                }
                else if (m_SyncData.iRev > m_LoadData.iRev)
                {
                    Debug.Log("Local data changed, start storing (REV : " + m_SyncData.iRev);
                    StartStoreToCloud();
                }
                else
                {
                    Debug.Log("Invalid revision.");
                }
            }
        }
        else if (m_SyncData.iRev == 0)
        {
            Debug.Log("No cloud data, start storing (REV : " + m_SyncData.iRev);
            m_SyncData.iRev = 1;
            StartStoreToCloud();
        }
        else
        {
            m_eSyncStatus = SYNC_STATUS.LOAD_FAILED;
            Debug.Log("Load failed");
            DiscoverRewardScene(false);
        }
    }

    /// <summary>
    /// Folds the arrays into strings, copies local state into m_LoadData and starts the store with
    /// a fresh timer; ConfirmSync resolves it.
    /// </summary>
    private void StartStoreToCloud()
    {
        SaveSyncEquipData();
        m_LoadData.SetState(m_SyncData);

        m_eSyncStatus = SYNC_STATUS.PENDING_STORE;
        m_fSyncTimer = 0.0f;

        if (!GooglePlayController.GetInstance().SaveCloudData())
        {
            m_eSyncStatus = SYNC_STATUS.STORE_FAILED;
            Debug.Log("No internet connection.");
            DiscoverRewardScene(false);
        }
    }

    /// <summary>
    /// On success, the stored revision becomes the last synced revision and is persisted; on
    /// failure, the requesting screen is refreshed with the failed flag.
    /// </summary>
    public void ConfirmSync(bool bStored)
    {
        if (m_eSyncStatus == SYNC_STATUS.LOAD_FAILED)
        {
            Debug.Log("Reject: Timed out  (REV : " + m_SyncData.iRev);
            return;
        }

        if (bStored)
        {
            m_eSyncStatus = SYNC_STATUS.IDLE;
            Debug.Log("Store succeded (REV : " + m_SyncData.iRev);

            m_SaveData.m_iSyncRev = m_SyncData.iRev;

            UpdateSaveDate(true, true);

            Debug.Log("Sync type : " + m_eSyncType);
            DiscoverRewardScene(true);
        }
        else
        {
            m_eSyncStatus = SYNC_STATUS.STORE_FAILED;
            Debug.Log("Store failed");

            DiscoverRewardScene(false);
        }
    }

    /// <summary>
    /// "{0:n0}" groups digits by the current culture with no decimals, so 1234567 becomes
    /// "1,234,567" under an English culture.
    /// </summary>
    public string GetMoneyUnit(ulong money)
    {
        if (money == 0)
            return "0";

        return string.Format("{0:n0}", money);
    }

    public void InitCloudSync()
    {
        GoogleSyncDataWithCloud(SYNC_TYPE.GAME_START);
    }

    /// <summary>
    /// Copies the first MAX_PLAYER characters of the Players and equips strings into the arrays, so
    /// both strings must be at least MAX_PLAYER long.
    /// </summary>
    public void SaveSyncTimingCheckNumbers()
    {
        for (int i = 0; i < MAX_PLAYER; ++i)
        {
            m_baPlayers[i] = m_SyncData.Players[i];
            m_baEquips[i] = (char)m_SaveData.m_Equips[i];
        }
    }

    /// <summary>
    /// The inverse of SaveSyncTimingCheckNumbers: rebuilds both strings from the arrays, reusing
    /// one builder by resetting its Length to 0.
    /// </summary>
    public void SaveSyncEquipData()
    {
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < MAX_PLAYER; ++i)
        {
            sb.Append(m_baPlayers[i]);
        }

        m_SyncData.Players = sb.ToString();

        sb.Length = 0;

        for (int i = 0; i < MAX_PLAYER; ++i)
        {
            sb.Append(m_baEquips[i]);
        }

        m_SaveData.m_Equips = sb.ToString();
    }

    /// <summary>
    /// Copies QuestStep into the quest array; the string must be at least MAX_PLAYER long.
    /// </summary>
    public void SaveSyncQuestNumbers()
    {
        for (int i = 0; i < MAX_PLAYER; ++i)
        {
            m_baQuests[i] = m_SyncData.QuestStep[i];
        }
    }

    /// <summary>
    /// Rebuilds QuestStep from the quest array, one character per player.
    /// </summary>
    public void SyncQuestData()
    {
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < MAX_PLAYER; ++i)
        {
            sb.Append(m_baQuests[i]);
        }

        m_SyncData.QuestStep = sb.ToString();
    }

    /// <summary>
    /// Indices outside the avatar table are ignored. Only save data is written; sync data is left
    /// alone.
    /// </summary>
    public void SaveSyncSelectedPlayer(int iChar)
    {
        if (iChar < 0 || iChar >= AvatarScript.GetInstance().m_saInfo.Count)
            return;

        m_SaveData.m_iSelectedPlayer = iChar;

        UpdateSaveDate(true, false);
    }

    /// <summary>
    /// Index 0 is rejected here, so character 0 cannot be unlocked through this path.
    /// </summary>
    public void SaveSyncUnlockPlayer(int iChar)
    {
        if (iChar < 1 || iChar >= AvatarScript.GetInstance().m_saInfo.Count)
            return;

        LevelupPlayer(iChar);

        PopupController.GetInstance().PopOpenNewPlayer(PopupController.POPUP.GET_NEW_PLAYER, iChar, null);
    }

    /// <summary>
    /// Lists every CITY and SPECIAL8 avatar regardless of ownership; GetGachaCharacter uses their
    /// combined count as the pool size.
    /// </summary>
    private void BuildStageLists()
    {
        m_baAllStages.Clear();
        m_baAllStages8.Clear();
        for (int i = 0; i < AvatarScript.GetInstance().m_saInfo.Count; ++i)
        {
            if (AvatarScript.GetInstance().m_saInfo[i].m_iStage == (int)AVATAR_STAGE.CITY)
            {
                m_baAllStages.Add(i);
            }

            if (AvatarScript.GetInstance().m_saInfo[i].m_iStage == (int)AVATAR_STAGE.SPECIAL8)
            {
                m_baAllStages8.Add(i);
            }
        }
    }

    /// <summary>
    /// Counts characters with a non-zero value (not their summed rank) once and returns the cached
    /// count until something resets it.
    /// </summary>
    public int SumupOwnedStars()
    {
        if (m_iHaveStarCounts > 0)
            return m_iHaveStarCounts;

        for (int i = 0; i < AvatarScript.GetInstance().m_saInfo.Count; ++i)
        {
            if (m_baPlayers[i] == 0)
                continue;

            m_iHaveStarCounts += 1;
        }

        return m_iHaveStarCounts;
    }

    /// <summary>
    /// Rebuilds the owned CITY and SPECIAL8 lists and returns their combined size; avatars of other
    /// stages are not counted.
    /// </summary>
    private int SumupOwnedCharacterType()
    {
        int iOwnedStage = 0;

        m_baStages.Clear();
        m_baStages8.Clear();
        for (int i = 0; i < AvatarScript.GetInstance().m_saInfo.Count; ++i)
        {
            if (m_baPlayers[i] == 0)
                continue;

            if (AvatarScript.GetInstance().m_saInfo[i].m_iStage == (int)AVATAR_STAGE.CITY)
            {
                iOwnedStage += 1;
                m_baStages.Add(i);
            }

            if (AvatarScript.GetInstance().m_saInfo[i].m_iStage == (int)AVATAR_STAGE.SPECIAL8)
            {
                iOwnedStage += 1;
                m_baStages8.Add(i);
            }
        }

        return iOwnedStage;
    }

    /// <summary>
    /// Rebuilds the unowned CITY and SPECIAL8 lists and returns their combined size; avatars of
    /// other stages are not counted.
    /// </summary>
    private int SumupNotOwnedCharacterType()
    {
        int iNotOwnedStage = 0;

        m_baNotStages.Clear();
        m_baNotStages8.Clear();
        for (int i = 0; i < AvatarScript.GetInstance().m_saInfo.Count; ++i)
        {
            if (m_baPlayers[i] != 0)
                continue;

            if (AvatarScript.GetInstance().m_saInfo[i].m_iStage == (int)AVATAR_STAGE.CITY)
            {
                ++iNotOwnedStage;
                m_baNotStages.Add(i);

            }

            if (AvatarScript.GetInstance().m_saInfo[i].m_iStage == (int)AVATAR_STAGE.SPECIAL8)
            {
                ++iNotOwnedStage;
                m_baNotStages8.Add(i);
            }
        }

        return iNotOwnedStage;
    }

    /// <summary>
    /// Returns a random unowned SPECIAL8 avatar, or 0 when none remain.
    /// </summary>
    public int GetMysteryBoxScript()
    {
        if (m_baNotStages8.Count == 0)
            return 0;

        int idx = Random.Range(0, m_baNotStages8.Count);
        return m_baNotStages8[idx];
    }

    /// <summary>
    /// With nothing owned, one of three fixed indices is returned. With no unowned stage avatars
    /// left, a random owned CITY avatar is returned. Otherwise a roll decides between a new avatar
    /// and an owned one.
    /// </summary>
    public int GetGachaCharacter()
    {
        int iNumAllStages = m_baAllStages.Count + m_baAllStages8.Count;
        int iSumStage = SumupOwnedCharacterType();
        if (iSumStage == 0)
        {
            int[] iaRareItem = new int[] { 10, 20, 25 };
            return iaRareItem[Random.Range(0, iaRareItem.Length)];
        }

        if (SumupNotOwnedCharacterType() <= 0)
        {
            int idx = Random.Range(0, m_baStages.Count);
            return m_baStages[idx];
        }

        // The chance of a new avatar shrinks with ownership. Example: 20 stage avatars with 5
        // owned gives 0.9^5 × 15 / 20 ≈ 0.59 × 0.75 ≈ 0.443.
        float fRatio = Mathf.Pow(0.9f, iSumStage) * (iNumAllStages - iSumStage) / iNumAllStages;
        float fDice = Random.Range(0.0f, 1.00f);
        // A 1 in 10,000 roll steers the draw toward the SPECIAL8 lists.
        bool bSpecial = Random.Range(0.0f, 1.0f) < 0.0001f;

        // Random.Range with ints excludes its maximum, so this yields 10 to 19. Once iRandomBox
        // reaches that number, a new avatar is forced.
        int iLastBoxNumber = Random.Range(10, 20);
        if (fDice <= fRatio || iSumStage < 1 || m_SyncData.iRandomBox >= iLastBoxNumber)
        {
            // If no unowned CITY avatar remains, the forced case switches to SPECIAL8 and any
            // other case returns an owned CITY avatar. A special roll with no unowned SPECIAL8
            // falls back to CITY.
            if (bSpecial == false && m_baNotStages.Count == 0)
            {
                if (m_SyncData.iRandomBox >= iLastBoxNumber)
                {
                    bSpecial = true;
                }
                else
                {
                    int idx = Random.Range(0, m_baStages.Count);
                    return m_baStages[idx];
                }
            }
            else if (bSpecial && m_baNotStages8.Count == 0)
            {
                bSpecial = false;
            }

            if (!bSpecial)
            {
                int idx = Random.Range(0, m_baNotStages.Count);
                return m_baNotStages[idx];
            }

            {
                int idx = Random.Range(0, m_baNotStages8.Count);
                return m_baNotStages8[idx];
            }
        }

        // On the owned path, an empty CITY list switches to SPECIAL8, and a special roll with no
        // owned SPECIAL8 falls back to CITY.
        if (bSpecial == false && m_baStages.Count == 0)
        {
            bSpecial = true;
        }
        else if (bSpecial && m_baStages8.Count == 0)
        {
            bSpecial = false;
        }

        if (bSpecial == false && m_baStages.Count > 0)
        {
            int idx = Random.Range(0, m_baStages.Count);
            return m_baStages[idx];
        }

        int iOwned = Random.Range(0, m_baStages8.Count);
        return m_baStages8[iOwned];
    }

    /// <summary>
    /// Grants character iChar at value 1 only if it is not owned yet; otherwise nothing changes.
    /// The unlock is persisted with a new revision, and achievements, leaderboards and the
    /// selection screen are updated.
    /// </summary>
    public void LevelupPlayer(int iChar)
    {
        if (iChar < 1 || iChar >= MAX_PLAYER)
            return;

        // The arrays are refreshed from the stored strings before editing, so the write-back that
        // follows starts from the persisted state.
        SaveSyncTimingCheckNumbers();
        if (m_baPlayers[iChar] == 0)
        {
            m_baPlayers[iChar] = (char)1;

            SaveSyncEquipData();

            m_iHaveStarCounts = 0;

            if (SelectController.GetInstance().m_iCursor != iChar)
            {
                SelectController.GetInstance().ChangeSelectPlayer(iChar);
            }

            SelectController.GetInstance().UpdateSelectScene(false);

            IncreaseSyncRev();
            UpdateSaveDate(true, true);

            // The thresholds 16, 31, 61 and 91 are compared with the summed character values from
            // GetSumupStars, not with the number of characters.
            int iOwnedStars = GetSumupStars();
            if (iOwnedStars >= 16)
            {
                AchievementController.GetInstance().UpdateAchievements(AchievementController.ACHIEVEMENT.JADE);
            }

            if (iOwnedStars >= 31)
            {
                AchievementController.GetInstance().UpdateAchievements(AchievementController.ACHIEVEMENT.GOLD);
            }

            if (iOwnedStars >= 61)
            {
                AchievementController.GetInstance().UpdateAchievements(AchievementController.ACHIEVEMENT.TRIPLE);
            }

            if (iOwnedStars >= 91)
            {
                AchievementController.GetInstance().UpdateAchievements(AchievementController.ACHIEVEMENT.MAXX);
            }

            UpdateLeaderBoardStar();

            AchievementController.GetInstance().UpdateLeaderBoard(AchievementController.LEADER_BOARD.NUMBER_OF_PLAYER, GetSumupStars());

            if (iChar == 1)
            {
                m_bHasPiggyBank = true;
            }

            SumupNotOwnedCharacterType();
        }
    }

    /// <summary>
    /// Picks among characters whose value is exactly 1 and whose avatar stage is not 0; returns 0
    /// when there is no candidate.
    /// </summary>
    public int SelectRandomCharacter()
    {
        m_baCandidates.Clear();
        for (int i = 0; i < AvatarScript.GetInstance().m_saInfo.Count; ++i)
        {
            if (m_baPlayers[i] != 1)
                continue;

            if (AvatarScript.GetInstance().m_saInfo[i].m_iStage != 0)
            {
                m_baCandidates.Add(i);
            }
        }

        if (m_baCandidates.Count == 0)
            return 0;

        int idx = Random.Range(0, m_baCandidates.Count);
        return m_baCandidates[idx];
    }

    /// <summary>
    /// Non-positive amounts are ignored, and the total is capped at MAX_UPGRADE_GOLD.
    /// </summary>
    public void AddGold(int iAmount, bool bImmediate)
    {
        if (iAmount <= 0)
            return;

        m_SaveData.m_iUpgradeGold += iAmount;
        if (m_SaveData.m_iUpgradeGold > MAX_UPGRADE_GOLD)
            m_SaveData.m_iUpgradeGold = MAX_UPGRADE_GOLD;
        UpdateSaveDate(bImmediate, false);
    }

    /// <summary>
    /// Fails without any change when the amount is not positive or exceeds the balance.
    /// </summary>
    public bool SpendGold(int iAmount)
    {
        if (iAmount <= 0 || m_SaveData.m_iUpgradeGold < iAmount)
            return false;

        m_SaveData.m_iUpgradeGold -= iAmount;
        UpdateSaveDate(true, false);

        return true;
    }

    /// <summary>
    /// Raises an owned character by one step once all four equipment pieces are owned, then clears
    /// its equipment. Example: value 1 with equipment 15 becomes value 2 with equipment 0; value 4
    /// is refused.
    /// </summary>
    public void LevelupEquip(int iChar)
    {
        if (iChar < 1 || iChar >= MAX_PLAYER)
            return;

        SaveSyncTimingCheckNumbers();

        if (m_baPlayers[iChar] == '\0' || m_baPlayers[iChar] == '\x4')
            return;

        int iItemLvl = SumupOwnedItemLvl(m_baEquips[iChar]);
        if (iItemLvl < 4)
            return;

        // Because '\x1' is subtracted and 1 added back, iNewRank equals the current value, and the
        // new value is one higher.
        int iNewRank = m_baPlayers[iChar] - '\x1' + 1;
        if (iNewRank > 0 && iNewRank <= 3)
        {
            m_baPlayers[iChar] = (char)(1 + iNewRank);

            m_baEquips[iChar] = (char)0;

            IncreaseSyncRev();
            UpdateSaveDate(true, true);

            UpdateLeaderBoardStar();

            AchievementController.GetInstance().UpdateLeaderBoard(AchievementController.LEADER_BOARD.NUMBER_OF_PLAYER, GetSumupStars());

            GoogleIGAWorks.GetInstance().Session_Event_Multi("DeltaPurchase_" + iNewRank);
        }
    }

    public int GetEquipIndex(int iEquip)
    {
        switch (iEquip)
        {
            case 0:
                return (int)EQUIPMENTS.HAT;
            case 1:
                return (int)EQUIPMENTS.SHOES;
            case 2:
                return (int)EQUIPMENTS.GLOVES;
            case 3:
                return (int)EQUIPMENTS.ARMOR;
            case 4:
                return (int)EQUIPMENTS.NONE;
        }

        return MAX_UPGRADE_GOLD;
    }

    /// <summary>
    /// Each IsWear test checks one EQUIPMENTS bit of the value; example: 5 has HAT and GLOVES.
    /// </summary>
    public bool IsWearHat(int iEquip)
    {
        return (iEquip & (int)EQUIPMENTS.HAT) == (int)EQUIPMENTS.HAT;
    }

    public bool IsWearShoes(int iEquip)
    {
        return (iEquip & (int)EQUIPMENTS.SHOES) == (int)EQUIPMENTS.SHOES;
    }

    public bool IsWearGloves(int iEquip)
    {
        return (iEquip & (int)EQUIPMENTS.GLOVES) == (int)EQUIPMENTS.GLOVES;
    }

    public bool IsWearArmor(int iEquip)
    {
        return (iEquip & (int)EQUIPMENTS.ARMOR) == (int)EQUIPMENTS.ARMOR;
    }

    /// <summary>
    /// Counts how many of the four flags are set, giving 0 to 4. Example: 11 (HAT | SHOES | ARMOR)
    /// gives 3.
    /// </summary>
    public int SumupOwnedItemLvl(int iEquip)
    {
        int iSum = 0;

        if (IsWearGloves(iEquip))
            ++iSum;

        if (IsWearArmor(iEquip))
            ++iSum;

        if (IsWearHat(iEquip))
            ++iSum;

        if (IsWearShoes(iEquip))
            ++iSum;

        return iSum;
    }

    /// <summary>
    /// Gold ratio as a percentage: 100 plus 10 per rank from 0 to 5, plus 10 each for gloves and
    /// armor. Example: rank 2 with gloves and armor gives 140. Any rank outside 0 to 5 gives 0
    /// whatever the equipment.
    /// </summary>
    public int CalcGoldRatioWithLuckyCategory(int iChar, int iEquip)
    {
        int iRet = 0;

        switch (iChar)
        {
            case 0:
                iRet = 100;
                break;
            case 1:
                iRet = 110;
                break;
            case 2:
                iRet = 120;
                break;
            case 3:
                iRet = 130;
                break;
            case 4:
                iRet = 140;
                break;
            case 5:
                iRet = 150;
                break;
            default:
                return 0;
        }

        if (IsWearGloves(iEquip))
            iRet += 10;

        if (IsWearArmor(iEquip))
            iRet += 10;

        return iRet;
    }

    /// <summary>
    /// Star ratio: (rank + 1, plus 1 each for hat and shoes) × 10. Example: rank 1 with hat and
    /// shoes gives (2 + 2) × 10 = 40. Any rank outside 0 to 5 gives 0.
    /// </summary>
    public int CalcStarRatioWithLuckyCategory(int iChar, int iEquip)
    {
        int iRet = 0;

        switch (iChar)
        {
            case 0:
                iRet = 1;
                break;
            case 1:
                iRet = 2;
                break;
            case 2:
                iRet = 3;
                break;
            case 3:
                iRet = 4;
                break;
            case 4:
                iRet = 5;
                break;
            case 5:
                iRet = 6;
                break;
            default:
                return 0;
        }

        if (IsWearHat(iEquip))
            iRet += 1;

        if (IsWearShoes(iEquip))
            iRet += 1;

        return iRet * 10;
    }

    /// <summary>
    /// One ranking row for an owned character, built by UpdateLeaderBoardStar; the two ratio fields
    /// hold the integer results of the Calc methods.
    /// </summary>
    public struct TeamData
    {
        public int iIndex;

        public int iPlayer;
        public int iEquip;

        public int iNumItem;
        public int fGoldRatio;
        public int fStarRatio;
    }

    public List<TeamData> m_Team = new List<TeamData>();

    public enum TEAM_CONDITION
    {
        SAME_PLAYER = 0,
        SAME_GOLD,
        SAME_STAR,
        JASPER,
        EMERALD
    }

    /// <summary>
    /// Orders rows descending by rank, then item count, gold ratio and star ratio; a negative
    /// result puts a first.
    /// </summary>
    private int CompareTeamData(TeamData a, TeamData b)
    {
        if (a.iPlayer > b.iPlayer)
            return -1;

        if (a.iPlayer < b.iPlayer)
            return 1;

        if (a.iNumItem > b.iNumItem)
            return -1;
        if (a.iNumItem < b.iNumItem)
            return 1;

        if (a.fGoldRatio > b.fGoldRatio)
            return -1;
        if (a.fGoldRatio < b.fGoldRatio)
            return 1;

        if (a.fStarRatio > b.fStarRatio)
            return -1;

        if (a.fStarRatio < b.fStarRatio)
            return 1;

        return 0;
    }

    /// <summary>
    /// Returns 0 before the first play or for a negative category. Otherwise the base is 1.0 to 1.5
    /// for iChar 0 to 5, multiplied by 1.1, 1.2 or 1.3 for categories 0 to 2; other categories keep
    /// the base. Example: iChar 2, category 1 gives 1.2 × 1.2 = 1.44.
    /// </summary>
    public float CalcAllRatioWithLuckyCategory(int iChar, int iCategory)
    {
        if (m_SaveData.m_iPlayCounts == 0)
            return 0.0f;

        if (iCategory < 0)
            return 0.0f;

        float fRet = 0.0f;

        switch (iChar)
        {
            case 0:
                fRet = 1.0f;
                break;
            case 1:
                fRet = 1.1f;
                break;
            case 2:
                fRet = 1.2f;
                break;
            case 3:
                fRet = 1.3f;
                break;
            case 4:
                fRet = 1.4f;
                break;
            case 5:
                fRet = 1.5f;
                break;
            default:
                return 0.0f;
        }

        switch (iCategory)
        {
            case 0:
                fRet *= 1.1f;
                break;
            case 1:
                fRet *= 1.2f;
                break;
            case 2:
                fRet *= 1.3f;
                break;
        }

        return fRet;
    }

    /// <summary>
    /// Picks a random equipment piece the character lacks, or NONE when all four are owned.
    /// Example: equipment 5 (HAT | GLOVES) yields SHOES or ARMOR with equal chance.
    /// </summary>
    public EQUIPMENTS GetQueueMysteryBox(int iChar)
    {
        int iEquip = m_baEquips[iChar];

        List<EQUIPMENTS> eqQueue = new List<EQUIPMENTS>();
        if (!IsWearHat(iEquip))
        {
            eqQueue.Add(EQUIPMENTS.HAT);
        }

        if (!IsWearShoes(iEquip))
        {
            eqQueue.Add(EQUIPMENTS.SHOES);
        }

        if (!IsWearGloves(iEquip))
        {
            eqQueue.Add(EQUIPMENTS.GLOVES);
        }

        if (!IsWearArmor(iEquip))
        {
            eqQueue.Add(EQUIPMENTS.ARMOR);
        }

        if (eqQueue.Count == 0)
            return EQUIPMENTS.NONE;

        int idx = Random.Range(0, eqQueue.Count);
        return eqQueue[idx];
    }

    /// <summary>
    /// Adds one equipment piece to the character; a piece already owned is only logged, and NONE is
    /// ignored.
    /// </summary>
    public void SelectSpecialConvertPlayer(int iChar, EQUIPMENTS eEquip)
    {
        if (eEquip == EQUIPMENTS.NONE)
            return;

        SaveSyncTimingCheckNumbers();
        int iEquip = m_baEquips[iChar];
        if (iEquip < 0)
        {
            return;
        }

        if ((iEquip & (int)eEquip) != 0)
        {
            Debug.Log("Already owned this item.");
            return;
        }

        // Example: equipment 5 ORed with SHOES (2) becomes 7.
        iEquip |= (int)eEquip;
        m_baEquips[iChar] = (char)iEquip;
        SaveSyncEquipData();
        UpdateSaveDate(true, true);
    }

    /// <summary>
    /// Rebuilds m_Team from every owned character and sorts it. iPlayer is the value minus 1, so 0
    /// to 3 for values 1 to 4.
    /// </summary>
    public void UpdateLeaderBoardStar()
    {
        m_Team.Clear();
        for (int i = 0; i < MAX_PLAYER; ++i)
        {
            if (m_baPlayers[i] == 0)
                continue;

            TeamData td;
            td.iIndex = i;
            td.iPlayer = m_baPlayers[i] - '\x1';
            td.iEquip = m_baEquips[i];
            td.iNumItem = SumupOwnedItemLvl(td.iEquip);
            td.fGoldRatio = CalcGoldRatioWithLuckyCategory(td.iPlayer, td.iEquip);
            td.fStarRatio = CalcStarRatioWithLuckyCategory(td.iPlayer, td.iEquip);
            m_Team.Add(td);
        }

        m_Team.Sort(CompareTeamData);
    }

    /// <summary>
    /// Sums the character values. Example: three characters at 1, 2 and 4 give 7.
    /// </summary>
    public int GetSumupStars()
    {
        int iTotalStarCounts = 0;

        for (int i = 0; i < MAX_PLAYER; ++i)
        {
            if (m_baPlayers[i] == 0)
                continue;

            iTotalStarCounts += m_baPlayers[i];
        }

        return iTotalStarCounts;
    }

    public int GetStarCounts()
    {
        return m_SaveData.m_iStars;
    }

    /// <summary>
    /// Each missing star costs 20 gold.
    /// </summary>
    public int GetPiggyCostFromStar(int iStar)
    {
        return iStar * 20;
    }

    /// <summary>
    /// Spendable stars are capped at MAX_STAR, while the lifetime total keeps the full amount.
    /// </summary>
    public void AddStar(int idx, int iAmount)
    {
        if (iAmount <= 0 || (idx < 0 || idx >= MAX_STAGE))
            return;

        m_SaveData.m_iStars += iAmount;

        if (m_SaveData.m_iStars > MAX_STAR)
            m_SaveData.m_iStars = MAX_STAR;

        m_SaveData.m_iTotalStars += iAmount;
        UpdateSaveDate(true, false);
    }

    /// <summary>
    /// Removes exactly MIN_STARS_BONUS stars, and only when at least that many are held.
    /// </summary>
    public bool SpendStar()
    {
        if (GetStarCounts() < MIN_STARS_BONUS)
            return false;

        m_SaveData.m_iStars -= MIN_STARS_BONUS;
        UpdateSaveDate(true, false);

        return true;
    }

    /// <summary>
    /// Buys the stars still missing for this character's cost. Example: a cost of 1300 with 1000
    /// held needs 300 stars, which cost 6000 gold. Returns false when the held stars already cover
    /// the cost or the gold is short.
    /// </summary>
    public bool ExchangeStarPrice(int iChar)
    {
        int iNeedStars = COST_STAR_UPGRADE[iChar] - GetStarCounts();
        if (iNeedStars <= 0)
            return false;

        int iPrice = GetPiggyCostFromStar(iNeedStars);
        if (m_SaveData.m_iGold < iPrice)
        {
            return false;
        }

        m_SaveData.m_iGold -= iPrice;

        m_SaveData.m_iStars += iNeedStars;

        if (m_SaveData.m_iStars > MAX_STAR)
            m_SaveData.m_iStars = MAX_STAR;

        m_SaveData.m_iTotalStars += iNeedStars;
        UpdateSaveDate(true, false);

        return true;
    }

    /// <summary>
    /// Example: with the marker at 0, a lifetime total of 200 returns true and moves the marker to
    /// 1000, so the next true needs a total of 1200. The marker change is not saved here.
    /// </summary>
    public bool IncreaseDailyStar()
    {
        if (m_SaveData.m_iLastBonusStars + (MIN_STARS_BONUS / 5) <= m_SaveData.m_iTotalStars)
        {
            m_SaveData.m_iLastBonusStars += MIN_STARS_BONUS;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Truncates the current UTC time to the hour, adds one hour and keeps the gap in seconds;
    /// 14:45:30 gives 870.
    /// </summary>
    private void SetStaminaTimeCheck()
    {
        System.DateTime systemTime = InternetTime.UTCGetTime();
        System.DateTime updateTime = new System.DateTime(systemTime.Year, systemTime.Month, systemTime.Day, systemTime.Hour, 0, 0);
        System.TimeSpan value = updateTime.AddHours(1.0).Subtract(systemTime);
        m_fChangeTitleTimer = (float)value.TotalSeconds;
    }

    /// <summary>
    /// With bFull the amount is added up to MAX_FULL_STAMINA. Otherwise it is added only while
    /// stamina is at or below MAX_STAMINA and is capped there, and a value above MAX_FULL_STAMINA
    /// is pulled back down.
    /// </summary>
    public void SyncStaminaTimingCheck(int stamina, bool bFull)
    {
        if (bFull == true)
        {
            m_SaveData.m_iStamina += stamina;
            if (m_SaveData.m_iStamina > MAX_FULL_STAMINA)
                m_SaveData.m_iStamina = MAX_FULL_STAMINA;
        }
        else if (m_SaveData.m_iStamina <= MAX_STAMINA)
        {
            m_SaveData.m_iStamina += stamina;
            if (m_SaveData.m_iStamina > MAX_STAMINA)
                m_SaveData.m_iStamina = MAX_STAMINA;
        }
        else if (m_SaveData.m_iStamina > MAX_FULL_STAMINA)
        {
            m_SaveData.m_iStamina = MAX_FULL_STAMINA;
        }

        UpdateSaveDate(true, false);
    }

    /// <summary>
    /// Offline regeneration from the gap between the last save tick and the current tick, followed
    /// by a redraw of the active scene's stamina.
    /// </summary>
    private void RegenStamina()
    {
        // Above MAX_STAMINA nothing regenerates; the value is only clamped to MAX_FULL_STAMINA.
        if (m_SaveData.m_iStamina > MAX_STAMINA)
        {
            if (m_SaveData.m_iStamina > MAX_FULL_STAMINA)
            {
                m_SaveData.m_iStamina = MAX_FULL_STAMINA;
            }

            UpdateSaveDate(true, false);

            if (SceneController.GetInstance().m_eSceneMode == SceneController.SCENE_MODE.SCENE_TITLE)
            {
                MainController.GetInstance().ApplyRegenStamina();
            }
            else if (SceneController.GetInstance().m_eSceneMode == SceneController.SCENE_MODE.SCENE_SELECT)
            {
                SelectController.GetInstance().UpdateSelectScene(true);
            }
            else if (SceneController.GetInstance().m_eSceneMode == SceneController.SCENE_MODE.SCENE_RANDOMBOX)
            {
                RandomboxController.GetInstance().ApplyRegenStaminaAtRandombox();
            }

            return;
        }

        System.DateTime dtDate = new System.DateTime(m_SaveData.m_lLastSaveTick);
        System.DateTime dtCurTime = new System.DateTime(m_lCurrentTick);
        System.TimeSpan differenceDate = dtCurTime.Subtract(dtDate);
        // A gap of two days or more refills stamina straight to MAX_STAMINA.
        if (differenceDate.TotalDays >= 2)
        {
            m_SaveData.m_iStamina = MAX_STAMINA;
            UpdateSaveDate(true, false);
        }
        else
        {
            // Counts whole clock-hour boundaries rather than elapsed time. Example: 10:50 to 13:10
            // gives 3 hours, or +15, capped at MAX_STAMINA.
            System.DateTime dtHour = new System.DateTime(dtDate.Year, dtDate.Month, dtDate.Day, dtDate.Hour, 0, 0);
            System.DateTime dtCurHour = new System.DateTime(dtCurTime.Year, dtCurTime.Month, dtCurTime.Day, dtCurTime.Hour, 0, 0);
            differenceDate = dtCurHour.Subtract(dtHour);
            if (differenceDate.TotalHours > 0)
            {
                m_SaveData.m_iStamina += (int)differenceDate.TotalHours * REGEN_STAMINA_PER_HOUR;
                if (m_SaveData.m_iStamina > MAX_STAMINA)
                {
                    m_SaveData.m_iStamina = MAX_STAMINA;
                }

                UpdateSaveDate(true, false);
            }
        }

        if (SceneController.GetInstance().m_eSceneMode == SceneController.SCENE_MODE.SCENE_TITLE)
        {
            MainController.GetInstance().ApplyRegenStamina();
        }
        else if (SceneController.GetInstance().m_eSceneMode == SceneController.SCENE_MODE.SCENE_SELECT)
        {
            SelectController.GetInstance().UpdateSelectScene(true);
        }
        else if (SceneController.GetInstance().m_eSceneMode == SceneController.SCENE_MODE.SCENE_RANDOMBOX)
        {
            RandomboxController.GetInstance().ApplyRegenStaminaAtRandombox();
        }
    }

    /// <summary>
    /// Spends stamina for a play and counts the play; fails without change when the stamina is
    /// insufficient or the amount is not positive.
    /// </summary>
    public bool SyncStaminaTime(int iNumNeedStamina)
    {
        if (iNumNeedStamina <= 0)
            return false;

        if (m_SaveData.m_iStamina < iNumNeedStamina)
        {
            return false;
        }

        m_SaveData.m_iStamina -= iNumNeedStamina;
        m_SaveData.m_iPlayCounts += 1;

        UpdateSaveDate(true, false);

        return true;
    }

    /// <summary>
    /// Inserts a score into the stage's high-score table and returns true when it ties or beats the
    /// top score. Example: [500, 300, 100] with 350 becomes [500, 350, 300] and returns false.
    /// </summary>
    public bool SyncLifeTime(int idx, int iScore, int iPlayer)
    {
        if (idx >= MAX_STAGE)
            return false;

        ulong lLowestScore = m_SaveData.m_lHighScores[idx, MAX_RANK - 1];
        // A score that only ties the lowest slot is rejected.
        if (lLowestScore >= (ulong)iScore)
            return false;

        bool bEvented = false;
        ulong lHighestScore = m_SaveData.m_lHighScores[idx, 0];
        if (lHighestScore <= (ulong)iScore)
        {
            bEvented = true;
        }

        int iRank = MAX_RANK - 1;
        // Finds the first slot the score reaches, so a tie is placed above the existing entry; the
        // slots below shift down and the last one drops off.
        for (int i = 0; i < MAX_RANK; i++)
        {
            if ((ulong)iScore >= m_SaveData.m_lHighScores[idx, i])
            {
                iRank = i;
                break;
            }
        }

        for (int i = MAX_RANK - 1; i > iRank; i -= 1)
        {
            m_SaveData.m_lHighScores[idx, i] = m_SaveData.m_lHighScores[idx, i - 1];
            m_SaveData.m_iHighScorePlayer[idx, i] = m_SaveData.m_iHighScorePlayer[idx, i - 1];
        }

        m_SaveData.m_lHighScores[idx, iRank] = (ulong)iScore;
        m_SaveData.m_iHighScorePlayer[idx, iRank] = iPlayer;

        UpdateSaveDate(true, false);

        return bEvented;
    }

    /// <summary>
    /// Adds experience and returns the number of levels gained. Example: at level 2 with 180
    /// experience, adding 50 gives 230; if m_vLevels[2] is 200 and m_vLevels[3] is 300, the loop
    /// stops at level 3 and returns 1.
    /// </summary>
    public int SyncExpTime(int iAmount)
    {
        if (iAmount <= 0)
            return 0;

        if (m_SyncData.iLevel >= MAX_LEVEL)
            return 0;

        m_SaveData.m_lExp += (ulong)iAmount;

        if (m_SaveData.m_lExp > MAX_EXP)
            m_SaveData.m_lExp = MAX_EXP;

        int levelUp = 0;

        while (m_SaveData.m_lExp >= LevelScript.GetInstance().m_vLevels[m_SyncData.iLevel].m_lExp && m_SyncData.iLevel < MAX_LEVEL)
        {
            m_SyncData.iLevel += 1;
            levelUp += 1;
        }

        // At the maximum level, experience is pinned to the table's MAX_LEVEL threshold.
        if (m_SyncData.iLevel >= MAX_LEVEL)
            m_SaveData.m_lExp = LevelScript.GetInstance().m_vLevels[MAX_LEVEL].m_lExp;

        if (levelUp > 0)
        {
            AchievementController.GetInstance().UpdateLeaderBoard(AchievementController.LEADER_BOARD.MAX_LEVEL, m_SyncData.iLevel);

            IncreaseSyncRev();
            UpdateSaveDate(true, true);
        }
        else
        {
            UpdateSaveDate(true, false);
        }

        return levelUp;
    }

    /// <summary>
    /// Progress within the current level, from 0 to 1. Example: at level 3 with thresholds 200
    /// (level 2) and 500 (level 3), 350 experience gives 150 / 300 = 0.5.
    /// </summary>
    public float GetExpRatio()
    {
        if (m_SyncData.iLevel >= MAX_LEVEL)
            return 1.00f;

        float ratioLevel = 0.0f;
        if (m_SyncData.iLevel > 1)
        {
            ulong prev_level_exp = LevelScript.GetInstance().m_vLevels[m_SyncData.iLevel - 1].m_lExp;
            ratioLevel = (float)(m_SaveData.m_lExp - prev_level_exp) / (LevelScript.GetInstance().m_vLevels[m_SyncData.iLevel].m_lExp - prev_level_exp);
        }
        else
        {
            ratioLevel = (float)m_SaveData.m_lExp / LevelScript.GetInstance().m_vLevels[m_SyncData.iLevel].m_lExp;
        }

        if (ratioLevel > 1.00f)
            ratioLevel = 1.00f;
        else if (ratioLevel < 0.00f)
            ratioLevel = 0.00f;
        return ratioLevel;
    }

    /// <summary>
    /// Non-positive amounts are ignored, and gold is capped at MAX_GOLD.
    /// </summary>
    public void SyncCoin(int iAmount, bool bImmediate)
    {
        if (iAmount <= 0)
            return;

        m_SaveData.m_iGold += iAmount;

        if (m_SaveData.m_iGold > MAX_GOLD)
            m_SaveData.m_iGold = MAX_GOLD;

        UpdateSaveDate(bImmediate, false);
    }

    /// <summary>
    /// Formats the current gold plus sum, e.g. to preview a balance after a gain.
    /// </summary>
    public string GetCoin(ulong sum)
    {
        return GetMoneyUnit((ulong)m_SaveData.m_iGold + sum);
    }

    public bool SyncCoinPrice(int iPrice)
    {
        if (iPrice <= 0 || m_SaveData.m_iGold < iPrice)
            return false;

        m_SaveData.m_iGold -= iPrice;

        UpdateSaveDate(true, false);

        return true;
    }

    /// <summary>
    /// Returns the stored code minus 1: 0 when unset gives -1, and a step of 3 stored as '\x4'
    /// gives 3.
    /// </summary>
    public int SyncQuestStep(int index)
    {
        if (index < 0 || index >= MAX_PLAYER)
            return -1;

        return m_baQuests[index] - '\x1';
    }

    /// <summary>
    /// Accepts steps 1 to QUEST_STEPS, resets the progress counter and writes sync data without
    /// scheduling a flush.
    /// </summary>
    public void SyncQuestStep(int index, int iProgress)
    {
        if (index < 0 || index >= MAX_PLAYER)
            return;

        if (iProgress < 1 || iProgress > QUEST_STEPS)
            return;

        /* 진행도 = 진행 퀘스트 인덱스 */
        m_baQuests[index] = (char)('\x1' + iProgress);
        m_SaveData.m_iQuestValue[index] = 0;

        UpdateSyncData(index, false);
    }

    public int SyncQuestValue(int index)
    {
        if (index < 0 || index >= MAX_PLAYER)
            return 0;

        return m_SaveData.m_iQuestValue[index];
    }

    /// <summary>
    /// Adds to the progress counter of the current step, capping it at the quest's target and
    /// returning true once the target is reached.
    /// </summary>
    public bool SyncQuestValue(int index, int iValue)
    {
        int iProgress = SyncQuestStep(index);
        if (iProgress < 0 || iProgress >= QUEST_STEPS)
            return false;

        // Row-major index into the quest table: character 2 at step 3 gives 2 × 10 + 3 = 23.
        int iQuestIndex = (index * QUEST_STEPS) + iProgress;
        bool bSucceded = false;

        m_SaveData.m_iQuestValue[index] += iValue;
        if (m_SaveData.m_iQuestValue[index] >= QuestScript.GetInstance().m_vQuests[iQuestIndex].iCount)
        {
            m_SaveData.m_iQuestValue[index] = QuestScript.GetInstance().m_vQuests[iQuestIndex].iCount;
            bSucceded = true;
        }

        UpdateSyncData(index, false);

        return bSucceded;
    }

    /// <summary>
    /// True while the current step's counter is below its target; a finished or unset step gives
    /// false.
    /// </summary>
    public bool IsPendingQuest(int index)
    {
        int iProgress = SyncQuestStep(index);
        if (iProgress < 0 || iProgress >= QUEST_STEPS)
        {
            return false;
        }

        int iQuestIndex = (index * QUEST_STEPS) + iProgress;
        if (m_SaveData.m_iQuestValue[index] < QuestScript.GetInstance().m_vQuests[iQuestIndex].iCount)
            return true;

        return false;
    }

    /// <summary>
    /// Advances to the next step; from step 9 this stores 10, which the getter check above then
    /// treats as finished.
    /// </summary>
    public void RewardQuestStep(int index)
    {
        int iProgress = SyncQuestStep(index);
        if (iProgress < 0 || iProgress >= QUEST_STEPS)
            return;

        iProgress += 1;
        SyncQuestStep(index, iProgress);
    }

    /// <summary>
    /// Sums the rewards of this character's quest entries whose type is DONE.
    /// </summary>
    public int SyncTotalRewardByQuest(int index)
    {
        if (index < 0 || index >= MAX_PLAYER)
            return 0;

        int iTotalStep = 0;

        for (int i = 0; i < QUEST_STEPS; i += 1)
        {
            int iQuestIndex = (index * QUEST_STEPS) + i;
            if (QuestScript.GetInstance().m_vQuests[iQuestIndex].eType != QUEST_TYPE.DONE)
                continue;

            iTotalStep += QuestScript.GetInstance().m_vQuests[iQuestIndex].iReward;
        }

        return iTotalStep;
    }

    /// <summary>
    /// Sums the rewards of this character's quest entries whose type is RECIEVE.
    /// </summary>
    public int SyncRewardByQuest(int index)
    {
        if (index < 0 || index >= MAX_PLAYER)
            return 0;

        int iTotalStep = 0;

        for (int i = 0; i < QUEST_STEPS; i += 1)
        {
            int iQuestIndex = (index * QUEST_STEPS) + i;
            if (QuestScript.GetInstance().m_vQuests[iQuestIndex].eType != QUEST_TYPE.RECIEVE)
                continue;

            iTotalStep += QuestScript.GetInstance().m_vQuests[iQuestIndex].iReward;
        }

        return iTotalStep;
    }

    /// <summary>
    /// Returns 0 until a time reward has been received, then a value from 0 to 27.
    /// </summary>
    public int UpdateRandomBox()
    {
        int iRet = Random.Range(0, 28);
        if (m_SyncData.iReward == 0)
            iRet = 0;

        return iRet;
    }

    /// <summary>
    /// Ticks left until the next time reward; negative once that time has passed.
    /// </summary>
    public long GetRemainReward()
    {
        return m_SyncData.Reward - InternetTime.UTCGetTime().Ticks;
    }

    /// <summary>
    /// Schedules the next time reward 4 hours from now, counts it, bumps the revision and stores to
    /// the cloud as TIME_REWARD.
    /// </summary>
    public void ReceiveReward()
    {
        System.DateTime systemTime = InternetTime.UTCGetTime();
        m_SyncData.Reward = systemTime.AddHours(4.0).Ticks;
        m_SyncData.iReward += 1;
        IncreaseSyncRev();
        UpdateSaveDate(true, true);
        GoogleSyncDataWithCloud(SYNC_TYPE.TIME_REWARD);
    }

    /// <summary>
    /// Random.Range with ints excludes its maximum, so this returns 20 to 65.
    /// </summary>
    public int UpdateTimeReward()
    {
        return Random.Range(20, 66);
    }

    /// <summary>
    /// Copies the Event string into the event array; the string must be at least MAX_EVENT long.
    /// </summary>
    public void SaveSyncEventData()
    {
        for (int i = 0; i < MAX_EVENT; ++i)
        {
            m_baEvents[i] = m_SyncData.Event[i];
        }
    }

    /// <summary>
    /// Rebuilds the Event string from the event array, one character per event.
    /// </summary>
    public void SyncEventData()
    {
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < MAX_EVENT; ++i)
        {
            sb.Append(m_baEvents[i]);
        }

        m_SyncData.Event = sb.ToString();
    }

    /// <summary>
    /// Out-of-range indices read as locked.
    /// </summary>
    public bool CheckHasEvent(int Index)
    {
        if (Index < 0 || Index >= MAX_EVENT)
            return false;

        return m_baEvents[Index] == '\x1';
    }

    /// <summary>
    /// Sets or clears one event flag and writes sync data without scheduling a flush; out-of-range
    /// indices are ignored.
    /// </summary>
    public void UnlockSpecialEvent(int Index, bool bWant)
    {
        if (Index < 0 || Index >= MAX_EVENT)
        {
            return;
        }

        if (bWant)
            m_baEvents[Index] = '\x1';
        else
            m_baEvents[Index] = '\0';

        UpdateEventData(false);
    }
}
