/*
 * Gives each test a clean start: Start points PlayerPrefs and the cloud stub at a temp folder,
 * destroys every GameObject that has a live component, optionally wipes prefs and the cloud
 * folder, and sets the online flag. It then creates BalanceController and sends Start. Frame runs
 * one Update with a chosen deltaTime.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

// The controllers are singletons: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Clears the stand-in world and starts BalanceController the way the example does.
static class World
{
    public static readonly string Dir = Directory.CreateTempSubdirectory("balance-tests").FullName;
    public static readonly string PrefsPath = Path.Combine(Dir, "PlayerPrefs.json");
    public static readonly string CloudDir = Path.Combine(Dir, "cloud");

    public static BalanceController Start(bool bClearPrefs = true, bool bClearCloud = true, bool bOnline = true)
    {
        // The invariant culture makes number formats such as "1,234" the same on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", PrefsPath);
        Environment.SetEnvironmentVariable("GOOGLE_PLAY_CLOUD_DIR", CloudDir);

        Component live;
        // Each destroy removes objects from the live list, so the query runs again until no
        // component is left.
        while ((live = UnityEngine.Object.FindObjectOfType(typeof(Component)) as Component) != null)
            UnityEngine.Object.DestroyImmediate(live.gameObject);

        // DeleteAll empties only the table in memory; the file on disk changes at the next Save.
        if (bClearPrefs)
            PlayerPrefs.DeleteAll();
        if (bClearCloud && Directory.Exists(CloudDir))
            Directory.Delete(CloudDir, true);
        GooglePlayGamesCloud.m_bOnline = bOnline;

        BalanceController balance = BalanceController.Instance;
        balance.gameObject.SendMessage("Start");
        return balance;
    }

    public static void Frame(BalanceController balance, float fSeconds)
    {
        Time.deltaTime = fSeconds;
        balance.gameObject.SendMessage("Update");
    }
}
