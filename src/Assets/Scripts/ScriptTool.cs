/// <summary>
/// Holds the chosen language in static state. The parameterless SetLanguage picks KOREAN when the
/// current UI culture's two-letter code is "ko", and ENGLISH otherwise.
/// </summary>
public enum LANGUAGES
{
    UNSET = 0,
    ENGLISH,
    KOREAN
}

public static class ScriptTool
{
    /* true 이면 언어를 저장하지 않고 기기 언어를 따른다. */
    public static bool m_bOverride = false;
    /// <summary>
    /// Stays UNSET until one of the SetLanguage overloads runs.
    /// </summary>
    public static LANGUAGES m_eLanguage = LANGUAGES.UNSET;

    public static void SetLanguage(LANGUAGES eLanguage)
    {
        m_eLanguage = eLanguage;
    }

    /* 기기 언어로 정한다. */
    public static void SetLanguage()
    {
        if (System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ko")
            SetLanguage(LANGUAGES.KOREAN);
        else
            SetLanguage(LANGUAGES.ENGLISH);
    }
}
