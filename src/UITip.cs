/*
 * Singleton overlay with a timed text tip and a load indicator shared by overlapping loads. show
 * restarts a coroutine that hides the tip after m_duration seconds. showLoad counts one load and
 * cancels any pending result display. When hideLoad brings the count to zero, the success or error
 * sprite shows for m_loadResultTime seconds; then the tween hides and the anchor is deactivated.
 */
using UnityEngine;
using System.Collections;

public class UITip : MonoBehaviour
{	
	private static UITip m_instance = null;
	
	public GameObject m_tipAnchor = null;
	public GameObject m_loadAnchor = null;
	public GameObject m_loadIcon = null;
	public UILabel    m_tipText = null;
	public UISprite	  m_loadResult = null;
	public ShowSimpleUIEffect m_loadTween = null;
	
	public float      m_duration  = 3.0f;
	public float      m_loadResultTime = 2.0f;
	private int 	m_loadCount = 0;
	private bool	m_isSuccess = false;
	
	public static UITip Instance{
		get {return m_instance;}
	}
	
	// Use this for initialization
	void Awake ()
	{	
		m_instance = this;
		m_loadAnchor.SetActive(false);
		m_tipAnchor.SetActive(false);
		m_loadTween.CreateEffect();
	}
	
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	private IEnumerator startToHide()
	{
		yield return new WaitForSeconds(m_duration);
		hide();
	}
	
	public void show(string text)
	{
		m_tipAnchor.SetActive(true);
		m_tipText.text = text;
		// Stopping by name works because the coroutine is also started by name; restarting it
		// gives each new tip the full duration.
		StopCoroutine("startToHide");
		StartCoroutine("startToHide");
	}
	
	public void hide()
	{
		StopCoroutine("startToHide");
		m_tipAnchor.SetActive(false);
	}
	
	public void showLoad()
	{
		m_loadCount++;
		m_loadAnchor.SetActive(true);
		m_loadResult.gameObject.SetActive(false);
		m_loadIcon.SetActive(true);
		m_loadTween.ShowEffect();
		StopCoroutine("startHideLoad");
	}
	
	void OnDestroy()
	{
		m_instance = null;
		StopAllCoroutines();
	}
	
	public void clearCount()
	{
		m_loadCount = 0;
	}
	
	public void hideLoad(bool isSuccess)
	{
		m_loadCount--;
		// For example, two showLoad calls followed by one hideLoad leave the count at 1, and
		// nothing shows; the second hideLoad reaches 0. Extra calls clamp the count to 0 and still
		// show the result.
		if (m_loadCount <=0)
		{
			m_loadCount = 0;
			m_isSuccess = isSuccess;
			StartCoroutine("startHideLoad");
		}
	}
	
	public bool IsFinishLoad
	{
		get { return m_loadResult.gameObject.activeSelf; }
	}
	
	private IEnumerator startHideLoad()
	{
		m_loadResult.gameObject.SetActive(true);
		m_loadIcon.SetActive(false);
		m_loadResult.spriteName = m_isSuccess ? "Loadingsucceed" : "error";
		yield return new WaitForSeconds(m_loadResultTime);
		m_loadTween.HideEffect(doHideLoad);
	}
	
	private void doHideLoad()
	{
		m_loadAnchor.SetActive(false);
	}

}
