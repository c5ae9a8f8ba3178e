/*
 * Shows and hides a popup by toggling its anchor object and keeping IsShow in step.
 */
using UnityEngine;

public class UIMaxHeartPop : MonoBehaviour {
	private static UIMaxHeartPop m_instance;
	public ShowSimpleUIEffect m_tween;
	public GameObject m_anchor;
	
	public static UIMaxHeartPop Instance {
		get {
			return m_instance;
		}
	}
	
	public bool IsShow {
		get;
		set;
	}
	
	private void Awake() {
		m_instance = this;
		// The popup starts hidden until show() is called.
		m_anchor.SetActive(false);
	}
	
	private void OnDestroy() {
		m_instance = null;
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void show() {
		IsShow = true;
		m_anchor.SetActive(true);
	}
	
	private void doHide() {
		IsShow = false;
		m_anchor.SetActive(false);
	}
	public void close() {
		doHide();
	}
}
