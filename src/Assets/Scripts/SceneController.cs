/*
 * Holds which scene the game is in, starting at the title; ChangeStateRewardScene switches it to
 * the reward scene and logs the new mode.
 */
using UnityEngine;

public class SceneController : MonoSingleton<SceneController>
{
    public enum SCENE_MODE
    {
        NONE = 0,
        SCENE_TITLE,
        SCENE_SELECT,
        SCENE_RANDOMBOX,
        SCENE_REWARD,
        SCENE_CITYMAP
    }
    public SCENE_MODE m_eSceneMode = SCENE_MODE.SCENE_TITLE;

    public void ChangeStateRewardScene()
    {
        m_eSceneMode = SCENE_MODE.SCENE_REWARD;
        Debug.Log("SceneController : " + m_eSceneMode);
    }
}
