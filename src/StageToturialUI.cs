/*
 * Shows a tutorial hint: setup moves the hand to a local position and shows an item's sprite and
 * owned count, and a click calls finishToturial on the stage info window.
 */
using UnityEngine;

public class StageToturialUI : MonoBehaviour {

	public Transform m_handTran;
	public UISprite m_icon;
	public UINumWithBg m_num;
	public Transform m_startHand;
	public UIStageInfo m_info;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void setup(Vector3 v,DataItem item){
		m_handTran.localPosition = v;
		m_icon.spriteName = item.m_texture;
		m_num.setNum(DataManager.Instance.getItemNumber(item.m_id));
	}

	public void onClick(){
		m_info.finishToturial();
	}
}
