/*
 * Each LateUpdate, makes this object follow m_target. In camera mode, the target's viewport
 * position under the camera named m_targetCamera is mapped into world space by the camera named
 * m_selfCamera, and local z is zeroed. Otherwise only the local axes chosen by the flags are
 * copied.
 */
using UnityEngine;

public class SyncPos :MonoBehaviour {

	public Transform m_target;
	public bool m_changY;
	public bool m_changeX;
	public bool m_changeCamera;
	private Transform m_tran;
	private TweenPosition m_posTween;
	public string m_selfCamera;
	public string m_targetCamera;
	// Use this for initialization

	void Awake(){
		m_tran = this.transform;
		m_posTween = this.GetComponent<TweenPosition>();
	}
	void Start () {
	
	}

	/// <summary>
	/// Cameras are matched by name among Camera.allCameras on every call; using viewport
	/// coordinates keeps the same relative screen spot across both cameras.
	/// </summary>
	public Vector3 changeCamera(){
		Camera selfCamera = null;
		Camera otherCamera = null;
		for(int i = 0; i < Camera.allCameras.Length; i++){
			Camera c = Camera.allCameras[i];
			if(c.name == m_selfCamera){
				selfCamera = c;
			}
			else if(c.name == m_targetCamera){
				otherCamera = c;
			}
		}

		Vector3 worldPos = m_target.position;
		Vector3 screenPos = otherCamera.WorldToViewportPoint(worldPos);

		Vector3 newWorldPos = selfCamera.ViewportToWorldPoint(screenPos);
		return newWorldPos;
	}
	
	void LateUpdate () {
		if(m_changeCamera){
			Vector3 worldPos = changeCamera();
			m_tran.position = worldPos;
			UI_Extensions.LocalPositionZ(m_tran,0);
		}
		else{
			Vector3 worldPos = m_target.position;
			worldPos = m_tran.parent.InverseTransformPoint(worldPos);
			Vector3 pos = m_tran.localPosition;
			if(!m_changY)
				worldPos.y = pos.y;
			if(!m_changeX)
				worldPos.x = pos.x;
			worldPos.z = pos.z;
			m_tran.localPosition = worldPos;

			if(m_posTween!= null){
				// Pinning from and to of an attached TweenPosition to the followed value makes the
				// tween hold that axis; if both flags are set, only y is pinned.
				if(m_changY){
					m_posTween.from.y = worldPos.y;
					m_posTween.to.y = worldPos.y;
				}
				else if(m_changeX){
					m_posTween.from.x = worldPos.x;
					m_posTween.to.x = worldPos.x;
				}
			}
		}
	}
}
