/*
 * Singleton popup shown when a skill upgrade cannot go ahead. show picks the no-network or the
 * failure message from the current reachability, and hide plays the closing tween before
 * deactivating the root.
 */
using UnityEngine;

public class UISkillConnect : MonoBehaviour
{
    private static UISkillConnect m_instance;
    public ShowSimpleUIEffect m_tween;
    public GameObject m_anchor;
    public GameObject m_noNetAnchor;
    public GameObject m_failAnchor;

    public static UISkillConnect Instance
    {
        get { return m_instance; }
    }

    /// <summary>
    /// Registers the instance and starts hidden. Instance is null before this runs and again after
    /// OnDestroy.
    /// </summary>
    void Awake()
    {
        m_tween.CreateEffect();
        m_instance = this;
        m_anchor.SetActive(false);
    }

    void OnDestroy()
    {
        m_instance = null;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void show()
    {
        m_anchor.SetActive(true);
        m_tween.ShowEffect();

        // The branch depends on reachability at the moment show is called, so a server failure
        // while online shows the failure message.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            m_noNetAnchor.SetActive(true);
            m_failAnchor.SetActive(false);
        }
        else
        {
            m_noNetAnchor.SetActive(false);
            m_failAnchor.SetActive(true);
        }
    }

    public void hide()
    {
        m_tween.HideEffect(doHide);
    }

    void doHide()
    {
        m_anchor.SetActive(false);
    }
}
