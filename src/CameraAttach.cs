/*
 * Keeps this camera at a smoothed z offset from m_attach. The offset eases toward
 * m_forwardOffsetMax while the target moves forward and toward m_backwardOffsetMax while it moves
 * back. PlayStartMove starts an intro move from m_startOffset with map input blocked. That move
 * ends once the offset rises past m_forwardOffsetMin, and MapController is then notified.
 */
using UnityEngine;

public class CameraAttach : MonoBehaviour
{

    public Transform m_attach;
    public float m_forwardOffsetMax = 70;
    public float m_forwardOffsetMin = -100;
    public float m_speed = 1.5f;
    public float m_backwardOffsetMax = 10;
    public float m_backSpeed = 5.0f;
    public float m_startOffset = -400;
    public float m_goBackFixedOffset = 0;

    private float m_deltaOffset;
    private float m_lastTargetZ;
    private bool m_is_start_moving;
    void Awake()
    {
        m_deltaOffset = m_forwardOffsetMax;
        m_is_start_moving = false;
        m_lastTargetZ = m_attach.localPosition.z;
    }

    public void PlayStartMove()
    {
        m_is_start_moving = true;
        m_deltaOffset = m_startOffset;
        m_lastTargetZ = m_attach.localPosition.z;
        // Runs one step at once so the camera takes the start offset this frame.
        Update();
        MapController.Instance.Map.SetBlockInput(true);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        float delta = m_attach.localPosition.z - m_lastTargetZ;
        bool is_forwarding = delta >= 0;
        // Subtracting the target's movement keeps the camera's absolute z fixed until the lerp
        // moves it; an offset of 70 with the target 10 further forward becomes 60 before easing.
        m_deltaOffset -= delta;

        m_lastTargetZ = m_attach.localPosition.z;
        if (m_is_start_moving)
        {
            if (m_deltaOffset > m_forwardOffsetMin)
            {
                m_is_start_moving = false;
                MapController.Instance.Map.SetBlockInput(false);
                MapController.Instance.cameraMoveFinish();
            }
            m_deltaOffset = Mathf.Lerp(m_deltaOffset, m_forwardOffsetMax, Time.deltaTime * m_speed);
        }
        else if (is_forwarding)
        {
            // A large forward jump is clamped so the offset never starts easing from below
            // m_forwardOffsetMin.
            if (m_deltaOffset < m_forwardOffsetMin)
            {
                m_deltaOffset = m_forwardOffsetMin;
            }
            m_deltaOffset = Mathf.Lerp(m_deltaOffset, m_forwardOffsetMax, Time.deltaTime * m_speed);
        }
        else
        {
            if (m_deltaOffset > m_backwardOffsetMax)
            {
                m_deltaOffset = m_backwardOffsetMax;
            }
            m_deltaOffset = Mathf.Lerp(m_deltaOffset, m_backwardOffsetMax, Time.deltaTime * m_backSpeed);
        }
        transform.LocalPositionZ(m_deltaOffset + m_attach.localPosition.z);
    }
}
