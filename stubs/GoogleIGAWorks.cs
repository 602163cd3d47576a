// Stand-in for the IGAWorks analytics SDK: logs the event it would send.
using UnityEngine;

public class GoogleIGAWorks
{
    private static GoogleIGAWorks m_Instance = new GoogleIGAWorks();

    public static GoogleIGAWorks GetInstance()
    {
        return m_Instance;
    }

    public void Session_Event_Multi(string sEvent)
    {
        Debug.Log("IGAWorks event : " + sEvent);
    }
}
