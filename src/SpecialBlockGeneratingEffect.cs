/*
 * Keeps a static handle to the live instance and maps a world position from the game camera to the
 * UI camera. The handle is cleared when the object is destroyed.
 */
using UnityEngine;

public class SpecialBlockGeneratingEffect : MonoBehaviour
{
    static SpecialBlockGeneratingEffect m_instance;
    public static SpecialBlockGeneratingEffect Instance
    {
        get { return m_instance; }
    }
    public Vector3 m_MoonScrapOffset = new Vector3(0, 0, 0);
    public Camera m_camrea;
    public Camera m_uiCamera;
    public Vector3 CameraConverToCameraUI(Vector3 pos)
    {
        // Converts game-camera world space to screen space, then screen space to UI-camera world
        // space, carrying depth through.
        return m_uiCamera.ScreenToWorldPoint(m_camrea.WorldToScreenPoint(pos));
    }
    void Awake()
    {
        m_instance = this;
    }
    void OnDestroy()
    {
        m_instance = null;
    }
}
