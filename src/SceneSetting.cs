/*
 * Scene-wide holder reached through Instance, set in Awake and cleared on destroy. Start plays the
 * day-night animation from a randomly chosen normalized time, Update reapplies m_ambient as
 * ambient light every frame, and the fog methods restart the offset tween forward or backward.
 */
using UnityEngine;

public class SceneSetting : MonoBehaviour 
{
    private static SceneSetting m_instance;

    public static SceneSetting Instance
    {
        get
        {
            return m_instance;
        }
    }
    public Animator m_animator;
    public float[] m_animationStart;
    public Material[] m_fogMaterials;
    public Shader[] m_fogShaders;

    [Range(0, 1)]
    public float m_fogStartScale = 1;

    public Color m_ambient;

    public UITweener m_fogOffset;

    private FogSettingData m_fogData;
	// Use this for initialization
	void Awake () 
    {
        m_instance = this;
	}

    void Start()
    {
        // Integer Random.Range excludes the upper bound, so any entry can be picked; the array
        // must not be empty.
        int index = UnityEngine.Random.Range(0, m_animationStart.Length);
        playAnim(m_animationStart[index]);
    }
    public void playAnim(float f)
    {
        m_animator.Play("DayAndNightInMap", 0, f);
    }
    void OnDestroy()
    {
        m_instance = null;
    }
	void Update () 
    {
        RenderSettings.ambientLight = m_ambient;
	}

    public void SetFogOffsetWhenCameraIn()
    {
        m_fogOffset.PlayForward();
        // Resetting between the two play calls makes the tween restart from its start instead of
        // continuing from where it is.
        m_fogOffset.ResetToBeginning();
        m_fogOffset.PlayForward();
    }

    public void SetFogOffsetWhenCameraOut()
    {
        m_fogOffset.PlayReverse();
        m_fogOffset.ResetToBeginning();
        m_fogOffset.PlayReverse();
    }
    public void setFog(FogSettingData data)
    {
    }

}
