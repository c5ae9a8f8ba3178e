/*
 * Places the "Stage" objects numbered from m_stageBegin up to m_stageEnd along a road painted in
 * the mesh texture's alpha. A road pixel is one with alpha above 0.5. In distance mode, position
 * first builds the road's centerline once from the texture rows between m_yMin and m_yMax and then
 * spaces stages by equal path length. Otherwise each stage gets an evenly stepped row, and its x
 * is the road's middle on that row.
 */
using UnityEngine;
using System.Collections.Generic;

public class StagePos : MonoBehaviour {
	public int m_stageBegin;
	public int m_stageEnd;

	private List<Vector2> m_vecList;
	private List<float> m_disList;
	private float m_totalLen;
	public bool m_splitByDis = true;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	/// <summary>
	/// Needs a CustomMesh on the same object, because its texture and y range drive both modes;
	/// m_stageEnd itself is excluded from the loop.
	/// </summary>
	public void position(){
		CustomMesh mesh = gameObject.GetComponent<CustomMesh>();
		if(m_splitByDis){
			getRoadPoints(mesh.renderer.sharedMaterial.mainTexture as Texture2D,mesh.m_yMin,mesh.m_yMax);
		}
		for(int i = m_stageBegin; i < m_stageEnd; i++){
			if(m_splitByDis){
				getStagePosByDis(i);
			}
			else{
				getStagePos(mesh,i);
			}
		}
	}
	/// <summary>
	/// Each row's centerline point is the midpoint between the first road pixel and the next
	/// non-road pixel, normalized by the texture size. For example, road pixels from x=40 to 59 in
	/// a 200-wide texture give (40+60)/2/200 = 0.25. m_disList holds each point's distance to the
	/// previous point, so the first entry is 0 and m_totalLen is the summed path length.
	/// </summary>
	private void getRoadPoints(Texture2D tex,float min,float max){
		m_vecList = new List<Vector2>();
		m_disList = new List<float>();
		m_totalLen = 0;
		int minIndex = (int)(min * tex.height);
		int maxIndex = (int)(max * tex.height);
		for(int i = minIndex; i < maxIndex; i++){
			int firstIndex = -1;
			int lastIndex = tex.width;

			for ( int x = 0; x < tex.width; x++){
				if(tex.GetPixel(x,i).a > 0.5f){
					firstIndex = x;
					break;
				}
			}
			for ( int x = firstIndex; x < tex.width; x++){
				if(tex.GetPixel(x,i).a <= 0.5f){
					lastIndex = x;
					break;
				}
			}
			Vector2 pos = new Vector2((firstIndex + lastIndex) / 2f / tex.width,i/ (float)tex.height);
			float len = 0;
			if(m_vecList.Count >= 1){
				Vector2 preVec = m_vecList[m_vecList.Count - 1];
				len = (pos.x - preVec.x) * (pos.x - preVec.x) + (pos.y - preVec.y) * (pos.y - preVec.y);
				len = Mathf.Sqrt(len);
			}
			m_disList.Add(len);
			m_totalLen += len;
			m_vecList.Add(pos);
		}
	}
	/// <summary>
	/// Accumulates segment lengths and returns the first point whose running total reaches len; any
	/// len beyond the total falls through to the last point.
	/// </summary>
	private Vector3 getPosByDis(float len){
		float count = 0;
		for(int i = 0; i < m_disList.Count; i++){
			count += m_disList[i];
			if(count >= len){
				return 	m_vecList[i];
			}
		}
		return m_vecList[m_vecList.Count - 1];
	}
	private float getX(float y,Texture2D tex){
		int index = (int)(y * tex.height);
		int firstIndex = -1;
		int lastIndex = tex.width;
		
		for ( int x = 0; x < tex.width; x++){
			if(tex.GetPixel(x,index).a > 0.5f){
				firstIndex = x;
				break;
			}
		}
		for ( int x = firstIndex; x < tex.width; x++){
			if(tex.GetPixel(x,index).a <= 0.5f){
				lastIndex = x;
				break;
			}
		}
		float width = tex.width;
		return (firstIndex + lastIndex)/2.0f/width;
	}
	private void getStagePosByDis(int stage){
		// With begin 0, end 10 and stage 5, lerp is 0.5, so the stage sits halfway along the
		// road's length; lerp stays below 1 because end is excluded.
		float lerp = (float)(stage - m_stageBegin) / (float)(m_stageEnd - m_stageBegin);
		Vector3 pos = getPosByDis(lerp * m_totalLen);
		pos.z = 0;
		GameObject obj = GameObject.Find("Stage"+stage);
		if(obj != null){
			FlipMap f = obj.GetComponent<FlipMap>();
			// Stages on the left half of the texture get a -100 x offset, and the rest get +100.
			f.m_moveOffset = new Vector3(pos.x <= 0.5f? -100:100,0,0);
			// Shifting x by -0.5 moves the normalized texture space so that its center lines up
			// with the object's origin before the point is converted to world space.
			pos = this.transform.TransformPoint(pos + new Vector3(-0.5f,0,0));
			pos = obj.transform.parent.InverseTransformPoint(pos);
			// After the point is converted into the stage's parent space, height is fixed at 2.64
			// and z is pulled back by 6.
			pos.y = 2.64f;
			pos.z -= 6f;
			obj.transform.localPosition = pos;
		}
	}
	/// <summary>
	/// Picks the row by lerping between m_yMin and m_yMax. The local point still uses lerp itself
	/// as y, shifted by -0.5 on both axes.
	/// </summary>
	private void getStagePos(CustomMesh m,int stage){
		float lerp = (float)(stage - m_stageBegin) / (float)(m_stageEnd - m_stageBegin);
		float y = Mathf.Lerp(m.m_yMin,m.m_yMax,lerp);
		float x = getX(y,m.renderer.sharedMaterial.mainTexture as Texture2D);
		Vector3 pos = this.transform.TransformPoint(new Vector3(x,lerp,0) + new Vector3(-0.5f,-0.5f,0));

		GameObject obj = GameObject.Find("Stage"+stage);
		Debug.Log(x);
		if(obj != null){
			FlipMap f = obj.GetComponent<FlipMap>();
			f.m_moveOffset = new Vector3(x <= 0.5f? -100:100,0,0);
			pos = obj.transform.parent.InverseTransformPoint(pos);
			pos.y = 2.64f;
			obj.transform.localPosition = pos;
		}
	}

}
