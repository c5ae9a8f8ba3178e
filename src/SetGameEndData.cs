/*
 * Holds inspector-set positions and count thresholds that other code reads through Instance.
 */
using UnityEngine;

public class SetGameEndData : MonoBehaviour {

	
	/// <summary>
	/// Awake sets this, so the most recently awakened component wins. Instance is null until some
	/// Awake has run.
	/// </summary>
	private static SetGameEndData m_instance = null;
	public static SetGameEndData Instance
	{
		get { return m_instance;} 
	}
	// Use this for initialization
	void Awake ()
	{
		m_instance = this;
	}
	void Start ()
	{

	}

	public Vector3 m_posJelly;

	public Vector3 m_posNutNum1;
	public Vector3[] m_posNutNum2 = new Vector3[2];
	public Vector3[] m_posNum1;
	public Vector3[] m_posNum2;
	public Vector3[] m_posNum3;

	public int m_CollectNumFailToShow=100;
	public int m_NutsNumFailToShow=100;
	public int m_IceNumFailToShow=100;
	public int m_chocoFailToShow=100;




}
