/*
 * Builds a per-avatar table of stage numbers from AVATAR_STAGES. GetInstance creates it on its
 * first call and returns the same object after that, so list index n is avatar n.
 */
using System.Collections.Generic;

public enum AVATAR_STAGE
{
    NONE = 0,
    CITY,
    SPECIAL8
}

public class AvatarScript
{
    public class AvatarInfo
    {
        public int m_iStage;
    }

    /* 0 번은 시작 아바타, 1 번은 돼지 저금통. */
    private static AVATAR_STAGE[] AVATAR_STAGES = new AVATAR_STAGE[] {
        AVATAR_STAGE.NONE, AVATAR_STAGE.NONE, AVATAR_STAGE.CITY, AVATAR_STAGE.CITY, AVATAR_STAGE.CITY,
        AVATAR_STAGE.CITY, AVATAR_STAGE.CITY, AVATAR_STAGE.CITY, AVATAR_STAGE.CITY, AVATAR_STAGE.CITY,
        AVATAR_STAGE.CITY, AVATAR_STAGE.CITY, AVATAR_STAGE.CITY, AVATAR_STAGE.CITY, AVATAR_STAGE.CITY,
        AVATAR_STAGE.CITY, AVATAR_STAGE.CITY, AVATAR_STAGE.CITY, AVATAR_STAGE.CITY, AVATAR_STAGE.CITY,
        AVATAR_STAGE.CITY, AVATAR_STAGE.CITY, AVATAR_STAGE.SPECIAL8, AVATAR_STAGE.SPECIAL8, AVATAR_STAGE.SPECIAL8,
        AVATAR_STAGE.SPECIAL8, AVATAR_STAGE.SPECIAL8, AVATAR_STAGE.SPECIAL8, AVATAR_STAGE.SPECIAL8, AVATAR_STAGE.SPECIAL8};

    /// <summary>
    /// Stays null until the first GetInstance call, which stores the one instance in it.
    /// </summary>
    private static AvatarScript m_Instance = null;

    public List<AvatarInfo> m_saInfo = new List<AvatarInfo>();

    public static AvatarScript GetInstance()
    {
        if (m_Instance == null)
            m_Instance = new AvatarScript();
        return m_Instance;
    }

    private AvatarScript()
    {
        // The table has 30 entries. Avatars 0 and 1 are NONE, 2 to 21 are CITY, and 22 to 29 are
        // SPECIAL8.
        for (int i = 0; i < AVATAR_STAGES.Length; ++i)
        {
            AvatarInfo info = new AvatarInfo();
            // Stores the enum's integer value, so NONE is 0, CITY is 1 and SPECIAL8 is 2. For
            // example, avatar 22 gets 2.
            info.m_iStage = (int)AVATAR_STAGES[i];
            m_saInfo.Add(info);
        }
    }
}
