/*
 * On each left click, casts a ray from NGUI's main camera through the cursor and shows the hit
 * collider's scene path on screen; a click that hits nothing keeps the previous path.
 */
using UnityEngine;

public class DetectBug : MonoBehaviour {
    string info = string.Empty;
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
        if (Input.GetMouseButtonDown(0))
        {
            Ray __ray = UICamera.mainCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit __hit;
            if (Physics.Raycast(__ray, out __hit))
            {
                info = Utils.GetGameObjectFullPath(__hit.collider.gameObject);
            }
        }
	}
    void OnGUI()
    {
        GUILayout.Label(info);
    }
}
