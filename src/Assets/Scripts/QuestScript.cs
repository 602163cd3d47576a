/*
 * Builds, on the first GetInstance call, a flat list of MAX_PLAYER times 10 quests, repeating the
 * same ten steps for each avatar. Avatar a's step s is at index a*10+s. For example, index 23 is
 * avatar 2, step 3: RECIEVE, count 30, reward 40.
 */
using System.Collections.Generic;

public enum QUEST_TYPE
{
    NONE = 0,
    DONE,
    RECIEVE
}

public class QuestScript
{
    public class QuestInfo
    {
        public QUEST_TYPE eType;
        public int iCount;
        public int iReward;
    }

    /* 모든 캐릭터가 같은 10단계 퀘스트를 쓴다. */
    private static QUEST_TYPE[] QUEST_TYPES = new QUEST_TYPE[] {
        QUEST_TYPE.DONE, QUEST_TYPE.RECIEVE, QUEST_TYPE.DONE, QUEST_TYPE.RECIEVE, QUEST_TYPE.DONE,
        QUEST_TYPE.RECIEVE, QUEST_TYPE.DONE, QUEST_TYPE.RECIEVE, QUEST_TYPE.DONE, QUEST_TYPE.RECIEVE};
    /// <summary>
    /// Indexed together with QUEST_TYPES by the same j, so both of these arrays must be at least as
    /// long as QUEST_TYPES.
    /// </summary>
    private static int[] QUEST_COUNTS = new int[] { 5, 10, 20, 30, 50, 70, 100, 150, 200, 300 };
    private static int[] QUEST_REWARDS = new int[] { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };

    private static QuestScript m_Instance = null;

    public List<QuestInfo> m_vQuests = new List<QuestInfo>();

    public static QuestScript GetInstance()
    {
        if (m_Instance == null)
            m_Instance = new QuestScript();
        return m_Instance;
    }

    private QuestScript()
    {
        for (int i = 0; i < BalanceController.MAX_PLAYER; ++i)
        {
            // The inner loop creates new QuestInfo objects for every avatar, so avatars never
            // share an entry.
            for (int j = 0; j < QUEST_TYPES.Length; ++j)
            {
                QuestInfo info = new QuestInfo();
                info.eType = QUEST_TYPES[j];
                info.iCount = QUEST_COUNTS[j];
                info.iReward = QUEST_REWARDS[j];
                m_vQuests.Add(info);
            }
        }
    }
}
