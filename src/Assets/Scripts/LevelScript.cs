/*
 * Builds, on the first GetInstance call, one LevelInfo per LEVEL_EXP entry, so m_vLevels[n] holds
 * level n's experience threshold for levels 0 through 15.
 */
using System.Collections.Generic;

public class LevelScript
{
    public class LevelInfo
    {
        /* 이 레벨에서 다음 레벨로 오르는 누적 경험치. */
        public ulong m_lExp;
    }

    /* 레벨 0 ~ MAX_LEVEL. */
    private static ulong[] LEVEL_EXP = new ulong[] {
        0, 100, 300, 600, 1000,
        1500, 2500, 4000, 6000, 9000,
        13000, 18000, 25000, 35000, 50000,
        70000};

    private static LevelScript m_Instance = null;

    public List<LevelInfo> m_vLevels = new List<LevelInfo>();

    public static LevelScript GetInstance()
    {
        if (m_Instance == null)
            m_Instance = new LevelScript();
        return m_Instance;
    }

    private LevelScript()
    {
        for (int i = 0; i < LEVEL_EXP.Length; ++i)
        {
            LevelInfo info = new LevelInfo();
            // Copies the table value by index. For example, m_vLevels[4].m_lExp is 1000 and
            // m_vLevels[15].m_lExp is 70000.
            info.m_lExp = LEVEL_EXP[i];
            m_vLevels.Add(info);
        }
    }
}
