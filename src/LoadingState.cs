/*
 * Lets any code ask the loading screen to close through the static hide flag. The next Update
 * consumes the flag, replays the tween from its start and hides UILoading, while onTweenBackOver
 * destroys m_all when called.
 */
using UnityEngine;

public class LoadingState : MonoBehaviour {

    private static bool m_isHide;
    public GameObject m_all;
    public UITweener m_tween;
    public UILoading m_loading;

    void Awake()
    {
        m_isHide = false;
    }

	public static void hide()
    {
        m_isHide=true;
    }

    void Update()
    {
        if(m_isHide)
        {
            m_isHide=false;

            m_tween.ResetToBeginning();
            m_tween.Play();
            m_loading.hide();
        }
    }

    public void onTweenBackOver()
    {
        UnityEngine.Object.Destroy(m_all);
    }
}
