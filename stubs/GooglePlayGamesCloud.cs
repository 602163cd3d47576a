// Stand-in for the Google Play Games saved-game service and its sign-in: each saved game is a file,
// by name, in the folder that GOOGLE_PLAY_CLOUD_DIR names; m_bOnline false is "not signed in, no connection".
using System.IO;

public static class GooglePlayGamesCloud
{
    /// <summary>
    /// The reads and writes below never look at this flag.
    /// </summary>
    public static bool m_bOnline = true;

    private static string GetPath(string sName)
    {
        return Path.Combine(System.Environment.GetEnvironmentVariable("GOOGLE_PLAY_CLOUD_DIR") ?? "GooglePlayCloud", sName);
    }

    // null when no game is saved under this name.
    public static string ReadSavedGame(string sName)
    {
        string sPath = GetPath(sName);
        return File.Exists(sPath) ? File.ReadAllText(sPath) : null;
    }

    public static bool WriteSavedGame(string sName, string sData)
    {
        string sPath = GetPath(sName);
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(sPath));
            File.WriteAllText(sPath, sData);
            return true;
        }
        catch (IOException)
        {
            return false;
        }
    }
}
