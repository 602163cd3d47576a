/*
 * Drives BalanceController through the stub world, checking the rules and numbers of its save
 * data. Every test begins with World.Start, which tears down the last objects, optionally wipes
 * prefs and the cloud folder, and sends Start. The test then uses direct calls and World.Frame
 * updates. Progress outlives a restart through PlayerPrefs and the cloud folder, so a later
 * World.Start with clearing turned off reads back what an earlier one saved. Assertions check both
 * BalanceController's own save and sync data and what it pushed into the other controllers'
 * singletons.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class BalanceControllerTests
{
    /// <summary>
    /// Both properties read the static data on every use, so after a restart they give what the new
    /// start loaded rather than an object held from before.
    /// </summary>
    private static GameSaveData Save { get { return BalanceController.SaveData; } }
    private static GameSyncData Sync { get { return BalanceController.SyncData; } }

    [Fact]
    public void Start_OnEmptyPrefs_SetsUpANewGameAndStoresItInTheCloud()
    {
        BalanceController balance = World.Start();

        Assert.Equal(1, Sync.iLevel);
        Assert.Equal('\x1', balance.m_baPlayers[0]);
        Assert.Equal(BalanceController.MAX_STAMINA, Save.m_iStamina);
        Assert.Equal(0, balance.SyncQuestStep(5));
        Assert.Equal(0, PlayerController.GetInstance().m_iPlayer);
        Assert.True(MainController.GetInstance().m_bSynced);
        Assert.Equal(BalanceController.SYNC_STATUS.IDLE, balance.m_eSyncStatus);
        // Revision 1 shows the new game was already stored to the cloud once during Start.
        Assert.Equal(1, Save.m_iSyncRev);

        balance.SyncCoin(500, true);
        // With prefs and cloud both kept, the second start must take the saved 500 gold back
        // instead of setting up a new game.
        balance = World.Start(false, false);
        Assert.Equal(500, Save.m_iGold);
        Assert.Equal(BalanceController.SYNC_STATUS.IDLE, balance.m_eSyncStatus);

        // A new game started offline is kept too.
        balance = World.Start(true, true, false);
        balance.SyncCoin(500, true);
        // This start clears nothing and goes online again, and it must still find the 500 gold
        // saved while offline.
        World.Start(false, false);
        Assert.Equal(500, Save.m_iGold);
    }

    [Fact]
    public void UpdateSaveDate_WritesEncryptedPrefsOnTheNextUpdateAndTheNextStartReadsThemBack()
    {
        BalanceController balance = World.Start();
        // With the file gone, the assertion below proves that UpdateSaveDate only marks the data
        // and leaves the write to a later Update.
        File.Delete(World.PrefsPath);
        balance.SyncCoin(43219, false);
        balance.AddStar(0, 77);
        balance.SyncStaminaTime(3);
        balance.SyncLifeTime(2, 98765, 5);
        balance.SyncQuestValue(4, 3);
        balance.SyncExpTime(150);
        balance.LevelupPlayer(7);
        balance.SelectSpecialConvertPlayer(7, BalanceController.EQUIPMENTS.HAT);
        balance.UnlockSpecialEvent(3, true);
        ScriptTool.SetLanguage(LANGUAGES.KOREAN);
        balance.UpdateSaveDate(true, true);
        Assert.False(File.Exists(World.PrefsPath));

        World.Frame(balance, 0.1f);
        string sText = File.ReadAllText(World.PrefsPath);
        // The raw gold and score must not show in the JSON, since each value is stored encrypted.
        Assert.DoesNotContain("43219", sText);
        Assert.DoesNotContain("98765", sText);

        // Leave the prefs in memory for another file, so that the next start reads the saved one.
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", World.PrefsPath + ".other");
        // Load sees the changed path before clearing, so this empties only the table for the other
        // file and leaves the saved file whole; World.Start then sets the path back, which makes
        // Load read that file again from disk.
        PlayerPrefs.DeleteAll();
        // English is set here so that the Korean asserted below can only come from the saved
        // prefs.
        ScriptTool.SetLanguage(LANGUAGES.ENGLISH);
        balance = World.Start(false, false);

        Assert.Equal(43219, Save.m_iGold);
        Assert.Equal(77, Save.m_iStars);
        Assert.Equal(BalanceController.MAX_STAMINA - 3, Save.m_iStamina);
        Assert.Equal(98765UL, Save.m_lHighScores[2, 0]);
        Assert.Equal(5, Save.m_iHighScorePlayer[2, 0]);
        Assert.Equal(3, Save.m_iQuestValue[4]);
        Assert.Equal(150UL, Save.m_lExp);
        // 150 exp gives level 2, because level 1 needs 100 (50 exp gives a ratio of 0.5 in the exp
        // test).
        Assert.Equal(2, Sync.iLevel);
        Assert.Equal('\x1', balance.m_baPlayers[7]);
        Assert.Equal((char)BalanceController.EQUIPMENTS.HAT, balance.m_baEquips[7]);
        Assert.True(balance.CheckHasEvent(3));
        Assert.Equal(LANGUAGES.KOREAN, ScriptTool.m_eLanguage);
        Assert.True(Save.m_lLastSaveTick > 0);
    }

    [Fact]
    public void SavedValue_ThatDoesNotDecryptUnderItsKey_ReadsAsTheDefault()
    {
        BalanceController balance = World.Start();
        balance.SyncCoin(500, true);
        balance.AddStar(0, 9);
        balance.UpdateSaveDate(true, true);
        // The stars' encrypted text is copied under the gold key; it does not decrypt under that
        // key, so gold must read as the default 0 while stars still read 9.
        PlayerPrefs.SetString("_Gold", PlayerPrefs.GetString("_Stars"));

        World.Start(false, false);

        Assert.Equal(0, Save.m_iGold);
        Assert.Equal(9, Save.m_iStars);
    }

    [Fact]
    public void Stamina_IsSpentToPlayAndRegeneratedHourlyOnTheSceneShowing()
    {
        BalanceController balance = World.Start();
        // Spending all MAX_STAMINA in one call empties stamina and counts one play.
        Assert.True(balance.SyncStaminaTime(BalanceController.MAX_STAMINA));
        Assert.Equal(0, Save.m_iStamina);
        Assert.Equal(1, Save.m_iPlayCounts);

        SceneController.GetInstance().m_eSceneMode = SceneController.SCENE_MODE.SCENE_SELECT;
        // The timer is set just under the frame's 0.1 s, so this single frame runs it out and
        // gives one hourly regen.
        balance.m_fChangeTitleTimer = 0.05f;
        World.Frame(balance, 0.1f);

        Assert.Equal(BalanceController.REGEN_STAMINA_PER_HOUR, Save.m_iStamina);
        // The regen reaches SelectController because the scene is set to SCENE_SELECT.
        Assert.Equal(BalanceController.REGEN_STAMINA_PER_HOUR, SelectController.GetInstance().m_iStamina);
        Assert.True(balance.m_fChangeTitleTimer > 0.0f);
    }

    [Fact]
    public void Stamina_RefusesBadAmountsAndRefreshesEachOtherScene()
    {
        BalanceController balance = World.Start();
        // Zero and anything above MAX_STAMINA are refused.
        Assert.False(balance.SyncStaminaTime(0));
        Assert.False(balance.SyncStaminaTime(BalanceController.MAX_STAMINA + 1));
        balance.SyncStaminaTime(BalanceController.MAX_STAMINA);

        SceneController.SCENE_MODE[] eaScenes = new SceneController.SCENE_MODE[] {
            SceneController.SCENE_MODE.SCENE_RANDOMBOX, SceneController.SCENE_MODE.SCENE_REWARD, SceneController.SCENE_MODE.SCENE_CITYMAP };
        foreach (SceneController.SCENE_MODE eScene in eaScenes)
        {
            SceneController.GetInstance().m_eSceneMode = eScene;
            // A zeroed timer makes each frame give one regen, so the three scenes see 5, 10 and
            // 15.
            balance.m_fChangeTitleTimer = 0.0f;
            World.Frame(balance, 0.1f);
        }

        Assert.Equal(5, RandomboxController.GetInstance().m_iStamina);
        Assert.Equal(10, RewardController.GetInstance().m_iStamina);
        // On the city map, MainController's count and CityMapController's full flag are both
        // refreshed.
        Assert.Equal(15, MainController.GetInstance().m_iStamina);
        Assert.False(CityMapController.GetInstance().m_bStaminaFull);
    }

    [Fact]
    public void Gold_IsCappedSpentOnlyWhenHeldAndFormatted()
    {
        BalanceController balance = World.Start();
        balance.SyncCoin(1234, true);
        // World.Start sets the invariant culture, which gives the comma in "1,234".
        Assert.Equal("1,234", balance.GetCoin(0));

        // A price of 0 and a price over the 1234 held are refused; paying 234 leaves 1000.
        Assert.False(balance.SyncCoinPrice(0));
        Assert.False(balance.SyncCoinPrice(1235));
        Assert.True(balance.SyncCoinPrice(234));
        Assert.Equal(1000, Save.m_iGold);

        // Adding MAX_GOLD on top of 1000 stops at MAX_GOLD.
        balance.SyncCoin(BalanceController.MAX_GOLD, true);
        Assert.Equal(BalanceController.MAX_GOLD, Save.m_iGold);
    }

    [Fact]
    public void UpgradeGold_IsCappedAndNotSpentWhenShort()
    {
        BalanceController balance = World.Start();
        balance.AddGold(100, true);
        // 101 is more than the 100 held, so it is refused and nothing is spent.
        Assert.False(balance.SpendGold(101));
        Assert.True(balance.SpendGold(100));
        Assert.Equal(0, Save.m_iUpgradeGold);

        balance.AddGold(BalanceController.MAX_UPGRADE_GOLD, true);
        // At the cap, one more is dropped.
        balance.AddGold(1, true);
        Assert.Equal(BalanceController.MAX_UPGRADE_GOLD, Save.m_iUpgradeGold);
    }

    [Fact]
    public void Stars_AreCountedCappedSpentAndBoughtWithGold()
    {
        BalanceController balance = World.Start();
        balance.AddStar(0, 300);
        // At 300 stars SpendStar is refused; at 1300 it succeeds and leaves 300, so one spend
        // takes 1000.
        Assert.False(balance.SpendStar());
        Assert.True(balance.IncreaseDailyStar());
        // The daily star is given once; a second call the same day is refused.
        Assert.False(balance.IncreaseDailyStar());

        Assert.False(balance.ExchangeStarPrice(1));
        // Exactly (1300 - 300) * 20 = 20000 gold, so the exchange must bring 300 stars to 1300 and
        // leave no gold.
        balance.SyncCoin((1300 - 300) * 20, true);
        Assert.True(balance.ExchangeStarPrice(1));
        Assert.Equal(1300, balance.GetStarCounts());
        Assert.Equal(1300, Save.m_iTotalStars);
        Assert.Equal(0, Save.m_iGold);
        // With no gold left the exchange is refused and gold stays at 0.
        Assert.False(balance.ExchangeStarPrice(2));
        Assert.Equal(0, Save.m_iGold);

        Assert.True(balance.SpendStar());
        Assert.Equal(300, balance.GetStarCounts());

        // Stars across the stages together are capped at MAX_STAR.
        balance.AddStar(1, BalanceController.MAX_STAR);
        Assert.Equal(BalanceController.MAX_STAR, balance.GetStarCounts());
    }

    [Fact]
    public void SyncLifeTime_KeepsTheTopScoresOfAStageWithTheirPlayers()
    {
        BalanceController balance = World.Start();
        // The result is true only when the score takes first place: 100 first, 50 second, 200
        // first, and 10 falls outside the three kept, giving 200, 100 and 50 with players 3, 1 and
        // 2.
        Assert.True(balance.SyncLifeTime(0, 100, 1));
        Assert.False(balance.SyncLifeTime(0, 50, 2));
        Assert.True(balance.SyncLifeTime(0, 200, 3));
        Assert.False(balance.SyncLifeTime(0, 10, 4));

        Assert.Equal(new ulong[] { 200, 100, 50 }, new ulong[] { Save.m_lHighScores[0, 0], Save.m_lHighScores[0, 1], Save.m_lHighScores[0, 2] });
        Assert.Equal(new int[] { 3, 1, 2 }, new int[] { Save.m_iHighScorePlayer[0, 0], Save.m_iHighScorePlayer[0, 1], Save.m_iHighScorePlayer[0, 2] });
        // Scores of one stage leave other stages untouched.
        Assert.Equal(0UL, Save.m_lHighScores[1, 0]);
    }

    [Fact]
    public void SyncExpTime_LevelsUpThroughLevelScriptToMaxLevel()
    {
        BalanceController balance = World.Start();
        Assert.Equal(0, balance.SyncExpTime(50));
        Assert.Equal(0.5f, balance.GetExpRatio());

        // 250 more makes 300, two levels gained, and that reaches level 3 exactly, so the ratio is
        // back to 0.
        Assert.Equal(2, balance.SyncExpTime(250));
        Assert.Equal(3, Sync.iLevel);
        Assert.Equal(0.0f, balance.GetExpRatio());
        Assert.Equal(3, AchievementController.GetInstance().m_iaLeaderBoard[(int)AchievementController.LEADER_BOARD.MAX_LEVEL]);

        // A huge amount stops exp at the last level's table value; the ratio is 1 and further exp
        // gains no level.
        balance.SyncExpTime(int.MaxValue);
        Assert.Equal(BalanceController.MAX_LEVEL, Sync.iLevel);
        Assert.Equal(LevelScript.GetInstance().m_vLevels[BalanceController.MAX_LEVEL].m_lExp, Save.m_lExp);
        Assert.Equal(1.0f, balance.GetExpRatio());
        Assert.Equal(0, balance.SyncExpTime(10));

        // The restart keeps prefs but clears the cloud, so the max level must come back from
        // prefs.
        World.Start(false, true);
        Assert.Equal(BalanceController.MAX_LEVEL, Sync.iLevel);
    }

    [Fact]
    public void Quests_CompleteAtTheTablesCountAndSumTheirRewards()
    {
        BalanceController balance = World.Start();
        Assert.True(balance.IsPendingQuest(3));
        Assert.False(balance.SyncQuestValue(3, 4));
        // The first 4 leaves quest 3 open; the second completes it, and the value reads 5, not 8.
        Assert.True(balance.SyncQuestValue(3, 4));
        Assert.Equal(5, balance.SyncQuestValue(3));
        Assert.False(balance.IsPendingQuest(3));

        // Taking the reward moves the quest one step on and resets its value to 0.
        balance.RewardQuestStep(3);
        Assert.Equal(1, balance.SyncQuestStep(3));
        Assert.Equal(0, balance.SyncQuestValue(3));

        // Both expected values are sums of five table entries, 250 and 300.
        Assert.Equal(10 + 30 + 50 + 70 + 90, balance.SyncTotalRewardByQuest(3));
        Assert.Equal(20 + 40 + 60 + 80 + 100, balance.SyncRewardByQuest(3));
    }

    [Fact]
    public void OutOfRangeIndices_AreRefused()
    {
        BalanceController balance = World.Start();
        // MAX_STAGE is one past the last stage, so these stars are dropped and the score refused.
        balance.AddStar(BalanceController.MAX_STAGE, 10);
        Assert.Equal(0, balance.GetStarCounts());
        Assert.False(balance.SyncLifeTime(BalanceController.MAX_STAGE, 100, 0));

        // An avatar index of MAX_PLAYER gives -1.
        Assert.Equal(-1, balance.SyncQuestStep(BalanceController.MAX_PLAYER));
        // Step 11 is refused; step 10 is taken, after which quest 0 is no longer pending and takes
        // no value.
        balance.SyncQuestStep(0, 11);
        Assert.Equal(0, balance.SyncQuestStep(0));
        balance.SyncQuestStep(0, 10);
        Assert.False(balance.IsPendingQuest(0));
        Assert.False(balance.SyncQuestValue(0, 1000));
        Assert.Equal(0, balance.SyncTotalRewardByQuest(-1));

        // Selecting the avatar one past the end leaves the selection at 0.
        balance.SaveSyncSelectedPlayer(BalanceController.MAX_PLAYER);
        Assert.Equal(0, Save.m_iSelectedPlayer);
        // Avatar 0 is owned from the new game, so unlocking it again opens no popup.
        balance.SaveSyncUnlockPlayer(0);
        Assert.False(PopupController.GetInstance().m_bOpen);

        balance.UnlockSpecialEvent(BalanceController.MAX_EVENT, true);
        Assert.False(balance.CheckHasEvent(BalanceController.MAX_EVENT));
    }

    [Fact]
    public void SaveSyncUnlockPlayer_UnlocksTheAvatarWhereverItShows()
    {
        BalanceController balance = World.Start();
        // A new game draws only from avatars 10, 20 and 25, and with only avatar 0 owned the
        // random pick is 0.
        Assert.Contains(balance.GetGachaCharacter(), new int[] { 10, 20, 25 });
        Assert.Equal(0, balance.SelectRandomCharacter());

        balance.SaveSyncUnlockPlayer(24);

        Assert.Equal('\x1', balance.m_baPlayers[24]);
        Assert.Equal(24, SelectController.GetInstance().m_iCursor);
        Assert.Equal(PopupController.POPUP.GET_NEW_PLAYER, PopupController.GetInstance().m_ePopup);
        Assert.Equal(24, PopupController.GetInstance().m_iPlayer);
        // The leaderboard counts two owned avatars, 0 and 24.
        Assert.Equal(2, AchievementController.GetInstance().m_iaLeaderBoard[(int)AchievementController.LEADER_BOARD.NUMBER_OF_PLAYER]);
        Assert.Equal(24, balance.SelectRandomCharacter());
        int iBox = balance.GetMysteryBoxScript();
        Assert.NotEqual(24, iBox);
        // The mystery box draws an avatar other than 24 from the SPECIAL8 stage.
        Assert.Equal((int)AVATAR_STAGE.SPECIAL8, AvatarScript.GetInstance().m_saInfo[iBox].m_iStage);

        balance.SaveSyncSelectedPlayer(24);
        Assert.Equal(24, Save.m_iSelectedPlayer);
    }

    [Fact]
    public void Avatars_AllOwned_GiveAchievementsAndDrawOnlyOwnedOnes()
    {
        BalanceController balance = World.Start();
        // Levels up avatars 1 to MAX_PLAYER - 2, so all but the last are owned.
        for (int i = 1; i < BalanceController.MAX_PLAYER - 1; ++i)
            balance.LevelupPlayer(i);

        Assert.True(balance.m_bHasPiggyBank);
        Assert.True(AchievementController.GetInstance().m_baAchievements[(int)AchievementController.ACHIEVEMENT.JADE]);
        Assert.False(AchievementController.GetInstance().m_baAchievements[(int)AchievementController.ACHIEVEMENT.GOLD]);

        // 29 avatars, one of them two ranks up: the 30th makes 32 stars.
        balance.m_baPlayers[1] = '\x3';
        balance.SaveSyncEquipData();
        balance.LevelupPlayer(BalanceController.MAX_PLAYER - 1);
        Assert.True(AchievementController.GetInstance().m_baAchievements[(int)AchievementController.ACHIEVEMENT.GOLD]);
        Assert.False(AchievementController.GetInstance().m_baAchievements[(int)AchievementController.ACHIEVEMENT.TRIPLE]);

        // With every avatar owned, the gacha draws from 2 to 21 and the mystery box gives 0.
        Assert.InRange(balance.GetGachaCharacter(), 2, 21);
        Assert.Equal(0, balance.GetMysteryBoxScript());
    }

    [Fact]
    public void Equipment_FillsUpAndRanksTheAvatarUp()
    {
        BalanceController balance = World.Start();
        balance.LevelupPlayer(5);
        // Each turn takes the item the queue offers, until the queue has none left.
        for (int i = 0; i < 4; ++i)
            balance.SelectSpecialConvertPlayer(5, balance.GetQueueMysteryBox(5));
        Assert.Equal(BalanceController.EQUIPMENTS.NONE, balance.GetQueueMysteryBox(5));

        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        // The analytics stub only logs its event, so console output is captured to check that
        // LevelupEquip sends DeltaPurchase_1.
        Console.SetOut(log);
        balance.LevelupEquip(5);
        Console.SetOut(console);

        // Full equipment raises the rank from 1 to 2 and empties the item slots.
        Assert.Equal('\x2', balance.m_baPlayers[5]);
        Assert.Equal('\0', balance.m_baEquips[5]);
        Assert.Contains("DeltaPurchase_1", log.ToString());
    }

    [Fact]
    public void Equipment_RefusesAnOwnedItemAndRanksUpOnlyWhenComplete()
    {
        BalanceController balance = World.Start();
        balance.LevelupPlayer(5);
        balance.SelectSpecialConvertPlayer(5, BalanceController.EQUIPMENTS.HAT);
        // A second HAT is refused, so only HAT is held.
        balance.SelectSpecialConvertPlayer(5, BalanceController.EQUIPMENTS.HAT);
        Assert.Equal((char)BalanceController.EQUIPMENTS.HAT, balance.m_baEquips[5]);

        // One item is not enough to rank up, so the rank stays 1.
        balance.LevelupEquip(5);
        Assert.Equal('\x1', balance.m_baPlayers[5]);

        balance.m_baPlayers[5] = '\x4';
        balance.m_baEquips[5] = (char)15;
        balance.SaveSyncEquipData();
        // At rank 4 with equipment set directly, LevelupEquip leaves the rank at 4.
        balance.LevelupEquip(5);
        Assert.Equal('\x4', balance.m_baPlayers[5]);
    }

    [Fact]
    public void UpdateLeaderBoardStar_SortsTheTeamByRankItemsAndRatios()
    {
        BalanceController balance = World.Start();
        balance.LevelupPlayer(3);
        balance.LevelupPlayer(4);
        balance.SelectSpecialConvertPlayer(4, BalanceController.EQUIPMENTS.GLOVES);
        for (int i = 0; i < 4; ++i)
            balance.SelectSpecialConvertPlayer(3, balance.GetQueueMysteryBox(3));
        balance.LevelupEquip(3);

        balance.UpdateLeaderBoardStar();

        // Avatar 3 (ranked up) comes first, avatar 4 (one item) next and avatar 0 last.
        Assert.Equal(3, balance.m_Team[0].iIndex);
        Assert.Equal(4, balance.m_Team[1].iIndex);
        Assert.Equal(0, balance.m_Team[2].iIndex);
        Assert.Equal(110, balance.m_Team[1].fGoldRatio);
        Assert.Equal(10, balance.m_Team[1].fStarRatio);
        Assert.Equal(20, balance.m_Team[0].fStarRatio);
        Assert.Equal(4, balance.GetSumupStars());

        Assert.Equal(0.0f, balance.CalcAllRatioWithLuckyCategory(2, 1));
        balance.SyncStaminaTime(1);
        // The ratio is 0 while stamina is full; after one stamina is spent it becomes 1.2 squared.
        Assert.Equal(1.2f * 1.2f, balance.CalcAllRatioWithLuckyCategory(2, 1));
    }

    [Fact]
    public void ReceiveReward_StartsTheFourHourTimerAndSyncsIt()
    {
        BalanceController balance = World.Start();
        // Before any reward no box is ready and no time remains.
        Assert.Equal(0, balance.UpdateRandomBox());
        Assert.True(balance.GetRemainReward() <= 0);

        balance.ReceiveReward();

        // The remaining time must be within a minute under four hours.
        Assert.InRange(balance.GetRemainReward(), TimeSpan.FromHours(4).Ticks - TimeSpan.FromMinutes(1).Ticks, TimeSpan.FromHours(4).Ticks);
        Assert.Equal(1, Sync.iReward);
        // Revision 2 shows the reward was stored to the cloud on top of the one store from Start.
        Assert.Equal(2, Save.m_iSyncRev);
        Assert.Equal(1, TimeRewardController.GetInstance().m_iReward);
        Assert.True(TimeRewardController.GetInstance().m_lRemainTicks > 0);
        Assert.InRange(balance.UpdateTimeReward(), 20, 65);

        GooglePlayGamesCloud.m_bOnline = false;
        // The reward is taken offline; the restart clears the cloud but keeps prefs, so the count
        // of 2 comes from prefs.
        balance.ReceiveReward();
        World.Start(false, true);
        Assert.Equal(2, Sync.iReward);
    }

    [Fact]
    public void SpecialEvents_AreUnlockedIntoTheSyncData()
    {
        BalanceController balance = World.Start();
        balance.UnlockSpecialEvent(2, true);
        Assert.True(balance.CheckHasEvent(2));
        Assert.Equal('\x1', Sync.Event[2]);

        balance.UnlockSpecialEvent(2, false);
        Assert.False(balance.CheckHasEvent(2));
        Assert.Equal('\0', Sync.Event[2]);
    }

    [Fact]
    public void CloudSync_StoresLocalChangesAndAFreshInstallTakesThem()
    {
        BalanceController balance = World.Start();
        balance.SyncExpTime(150);
        balance.LevelupPlayer(6);
        balance.UnlockSpecialEvent(1, true);
        balance.RewardQuestStep(0);
        balance.GoogleSyncDataWithCloud(BalanceController.SYNC_TYPE.BUY_AVATAR);
        Assert.Equal(BalanceController.SYNC_STATUS.IDLE, balance.m_eSyncStatus);
        // After a store the local revision equals the synced one.
        Assert.Equal(Sync.iRev, Save.m_iSyncRev);

        // Cleared prefs with the cloud kept act as a fresh install, which must load the level,
        // avatar, event and quest step from the cloud.
        balance = World.Start(true, false);

        Assert.Equal(BalanceController.SYNC_STATUS.LOAD_SUCCEDED, balance.m_eSyncStatus);
        Assert.Equal(2, MainController.GetInstance().m_iLevel);
        Assert.Equal('\x1', balance.m_baPlayers[6]);
        Assert.True(balance.CheckHasEvent(1));
        Assert.Equal(1, balance.SyncQuestStep(0));

        // Now the cloud is cleared and prefs kept, so the data loaded from the cloud must have
        // been written to prefs.
        balance = World.Start(false, true);
        Assert.Equal(2, Sync.iLevel);
        Assert.Equal('\x1', balance.m_baPlayers[6]);
    }

    [Fact]
    public void CloudSync_EachSyncTypeReachesItsController()
    {
        BalanceController balance = World.Start();
        balance.AddStar(0, 7);
        balance.GoogleSyncDataWithCloud(BalanceController.SYNC_TYPE.RANDOM_BOX);
        Assert.Equal(7, RandomboxController.GetInstance().m_iStars);

        // The avatar for the GET_NEW_PLAYER popup is set directly on the field.
        balance.m_iUnlockPlayer = 9;
        balance.GoogleSyncDataWithCloud(BalanceController.SYNC_TYPE.GET_NEW_PLAYER);
        Assert.Equal(PopupController.POPUP.NEW_PLAYER, PopupController.GetInstance().m_ePopup);
        Assert.Equal(9, PopupController.GetInstance().m_iPlayer);

        SceneController.GetInstance().m_eSceneMode = SceneController.SCENE_MODE.SCENE_SELECT;
        balance.GoogleSyncDataWithCloud(BalanceController.SYNC_TYPE.BUY_AVATAR);
        // Buying an avatar from the select scene moves to the reward scene and opens no popup.
        Assert.Equal(SceneController.SCENE_MODE.SCENE_REWARD, SceneController.GetInstance().m_eSceneMode);
        Assert.False(PopupController.GetInstance().m_bOpen);

        balance.SelectSpecialConvertPlayer(0, BalanceController.EQUIPMENTS.ARMOR);
        balance.GoogleSyncDataWithCloud(BalanceController.SYNC_TYPE.UPGRADE_AVATAR);
        Assert.Equal(1, SelectController.GetInstance().m_iItemLvl);
        // Once the type has been handled, it is reset to NONE.
        Assert.Equal(BalanceController.SYNC_TYPE.NONE, balance.m_eSyncType);
    }

    [Fact]
    public void CloudSync_FailsOfflineTimesOutAndRunsAgainWhenConnected()
    {
        BalanceController balance = World.Start();
        GooglePlayGamesCloud.m_bOnline = false;
        balance.GoogleSyncDataWithCloud(BalanceController.SYNC_TYPE.GAME_START);
        Assert.Equal(BalanceController.SYNC_STATUS.LOAD_FAILED, balance.m_eSyncStatus);
        balance.GoogleSyncDataWithCloud(BalanceController.SYNC_TYPE.RANDOM_BOX);
        Assert.Equal(BalanceController.SYNC_STATUS.STORE_FAILED, balance.m_eSyncStatus);

        GooglePlayGamesCloud.m_bOnline = true;
        // With the cloud folder pointed at the prefs file's path, the stub cannot create a folder
        // where a file stands, so the store fails even online.
        Environment.SetEnvironmentVariable("GOOGLE_PLAY_CLOUD_DIR", World.PrefsPath);
        balance.GoogleSyncDataWithCloud(BalanceController.SYNC_TYPE.RANDOM_BOX);
        Assert.Equal(BalanceController.SYNC_STATUS.STORE_FAILED, balance.m_eSyncStatus);
        Environment.SetEnvironmentVariable("GOOGLE_PLAY_CLOUD_DIR", World.CloudDir);

        balance.m_eSyncStatus = BalanceController.SYNC_STATUS.PENDING_LOAD;
        balance.m_fSyncTimer = 0.0f;
        // 2.5 s keeps the load pending and 5.1 s in all times it out, so the limit lies in
        // between.
        World.Frame(balance, 2.5f);
        Assert.Equal(BalanceController.SYNC_STATUS.PENDING_LOAD, balance.m_eSyncStatus);
        World.Frame(balance, 2.6f);
        Assert.Equal(BalanceController.SYNC_STATUS.LOAD_FAILED, balance.m_eSyncStatus);
        balance.ConfirmSync(true);
        // Confirming does not clear a failed load.
        Assert.Equal(BalanceController.SYNC_STATUS.LOAD_FAILED, balance.m_eSyncStatus);

        balance.m_eSyncStatus = BalanceController.SYNC_STATUS.IDLE;
        balance.SyncExpTime(150);
        // A false connection event stores nothing; a true one stores the exp change and raises the
        // revision from 1 to 2.
        balance.OnInternetConnected(false);
        Assert.Equal(1, Save.m_iSyncRev);
        balance.OnInternetConnected(true);
        Assert.Equal(2, Save.m_iSyncRev);
    }

    [Fact]
    public void ResetProgress_StartsOverAndStoresTheResetStateInTheCloud()
    {
        BalanceController balance = World.Start();
        balance.SyncExpTime(150);
        balance.LevelupPlayer(8);
        balance.SyncQuestValue(2, 3);
        // Avatar 8 is made the current player so that the reset must bring PlayerController back
        // to 0.
        PlayerController.GetInstance().CreatePlayer(8);

        balance.ResetProgress();

        Assert.Equal(1, Sync.iLevel);
        Assert.Equal('\0', balance.m_baPlayers[8]);
        Assert.Equal(0, balance.SyncQuestValue(2));
        Assert.Equal(0, PlayerController.GetInstance().m_iPlayer);
        Assert.Equal(BalanceController.SYNC_STATUS.IDLE, balance.m_eSyncStatus);

        // A fresh install after the reset must load the reset state from the cloud, not the
        // earlier progress.
        balance = World.Start(true, false);
        Assert.Equal(BalanceController.SYNC_STATUS.LOAD_SUCCEDED, balance.m_eSyncStatus);
        Assert.Equal('\0', balance.m_baPlayers[8]);
        Assert.Equal(1, Sync.iLevel);
    }

    [Fact]
    public void OnApplicationPause_RegeneratesStaminaForTheTimeAway()
    {
        BalanceController balance = World.Start();
        balance.SyncStaminaTime(BalanceController.MAX_STAMINA);

        balance.gameObject.SendMessage("OnApplicationPause", true);
        // Moving the last save back three hours between pause and resume must give three hourly
        // regens.
        Save.m_lLastSaveTick -= TimeSpan.FromHours(3).Ticks;
        balance.gameObject.SendMessage("OnApplicationPause", false);

        Assert.Equal(3 * BalanceController.REGEN_STAMINA_PER_HOUR, Save.m_iStamina);
        Assert.Equal(Save.m_iStamina, MainController.GetInstance().m_iStamina);
    }

    [Fact]
    public void RegenStamina_FillsStaminaAfterADayOrTwoAway()
    {
        BalanceController balance = World.Start();
        long[] laAway = new long[] { TimeSpan.FromHours(24).Ticks, TimeSpan.FromDays(2).Ticks };
        foreach (long lAway in laAway)
        {
            balance.SyncStaminaTime(BalanceController.MAX_STAMINA);
            balance.gameObject.SendMessage("OnApplicationPause", true);
            // A day or two away fills stamina to MAX_STAMINA and no further.
            Save.m_lLastSaveTick -= lAway;
            balance.gameObject.SendMessage("OnApplicationPause", false);

            Assert.Equal(BalanceController.MAX_STAMINA, Save.m_iStamina);
        }
    }
}
