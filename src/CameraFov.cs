/*
 * Sets 52 degrees for aspect ratios above 0.59 and 55 otherwise, on both the highlight camera and
 * this one; 1080 by 1920 gives 0.5625, so 55.
 */
using UnityEngine;

public class CameraFov : MonoBehaviour
{
    public Camera m_highLight;
    void Awake()
    {
        float ratio = Screen.width / (float)Screen.height;
        if (ratio > 0.59)
        {
            m_highLight.fieldOfView = 52;
        }
        else
        {
            m_highLight.fieldOfView = 55;
        }
        camera.fieldOfView = m_highLight.fieldOfView;
    }
}
