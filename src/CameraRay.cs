/*
 * Turns mouse-button input into map drag and tap calls, but only when the press did not land on a
 * collider seen by any of the listed ray-test cameras.
 */
using UnityEngine;

public class CameraRay : MonoBehaviour
{
    public CameraAttach m_attach;
    private GameObject m_touchObj;
    private Camera m_camera;
    private bool m_isPress;
    public Camera[] m_rayTestCamera;

    void Awake()
    {
        m_camera = camera;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            RaycastHit hit_message;
            for (int i = 0; i < m_rayTestCamera.Length; i++)
            {
                Ray ray_message = m_rayTestCamera[i].ScreenPointToRay(Input.mousePosition);
                // A press whose ray hits anything through any camera returns early with the press
                // flag still false, so the following hold and release are ignored.
                Physics.Raycast(ray_message, out hit_message);

                if (hit_message.collider != null)
                {
                    return;
                }
            }

            m_isPress = true;
            MapController.Instance.Map.OnDragStart();
        }
        else if (Input.GetKey(KeyCode.Mouse0) && m_isPress == true)
        {
            MapController.Instance.Map.OnDrag();
        }
        else if (Input.GetKeyUp(KeyCode.Mouse0) && m_isPress == true)
        {
            m_isPress = false;
            MapController.Instance.Map.OnTap();
        }
    }
}
