/*
 * Turns left-mouse input into touch calls on GameLogic, ignoring presses that land on a collider
 * seen by any of the listed cameras.
 */
using UnityEngine;

public class GameRay : MonoBehaviour {

    private Vector3 m_oldPosition;
    public Camera[] m_rayTestCamera;

	// Use this for initialization
	void Start () {
	
	}

    private bool m_isPress;
	// Update is called once per frame
	void Update () {
        if (GameLogic.Singleton == null) return;
        if(Input.GetKeyDown(KeyCode.Mouse0))
        {
            RaycastHit hit;
            for (int i = 0; i < m_rayTestCamera.Length; ++i)
            {
                Ray ray = m_rayTestCamera[i].ScreenPointToRay(Input.mousePosition);
                Physics.Raycast(ray, out hit);
                if (hit.collider != null)
                {
                    // A hit means something in front took the press, so no touch starts and
                    // m_isPress stays false, which also blocks the drag and release branches.
                    return;
                }
            }
            
            m_isPress=true;
            GameLogic.Singleton.OnTouchBegin();
            m_oldPosition = Input.mousePosition;
        }
        else if(Input.GetKey(KeyCode.Mouse0)&&m_isPress)
        {
            Vector3 dire = Input.mousePosition - m_oldPosition;
            // The move is measured since the last frame, so a drag slower than 2 pixels per frame
            // on both axes never reports; a step of (3, 1) does.
            if (Mathf.Abs(dire.x) > 2.0f || Mathf.Abs(dire.y) > 2.0f)
            {
                GameLogic.Singleton.OnTouchMove();
            }
            
			m_oldPosition = Input.mousePosition;
        }
        else if (Input.GetKeyUp(KeyCode.Mouse0) && m_isPress)
        {
            GameLogic.Singleton.OnTouchEnd();
            GameLogic.Singleton.OnTap();
            m_isPress = false;
        }
	}
}
