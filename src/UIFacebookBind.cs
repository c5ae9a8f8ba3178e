/*
 * Shows and hides a popup by toggling m_anchor around a tween. Awake registers the static instance
 * and hides the anchor. show activates the anchor and plays the effect. Both buttons close the
 * popup through hide, and the anchor is deactivated only after the hide tween finishes.
 */
using UnityEngine;



public class UIFacebookBind : MonoBehaviour
{
    public ShowSimpleUIEffect m_tween;
    public GameObject m_anchor;

    static UIFacebookBind m_instance;
    public static UIFacebookBind Instance
    {
        get { return m_instance; }
    }



	private void Awake()
	{
        m_instance = this;
        m_anchor.SetActive(false);
        m_tween.CreateEffect();
	}


    private void OnDestroy()
    {
        m_instance = null;
    }

    public void show()
    {
        m_anchor.SetActive(true);
        m_tween.ShowEffect();
    }


	// Use this for initialization
	void Start () 
	{
		
	}


    public void onPolicy()
    {
        Application.OpenURL("http://www.studio.example/bbx/privacypolicy.html");
        // The policy page opens first, then the popup closes on the same click.
        hide();
    }

    public void onClick()
    {
        hide();
    }

	// Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// onHide runs as the tween's completion callback, so the anchor stays visible while the effect
    /// plays out.
    /// </summary>
    private void hide()
    {
        m_tween.HideEffect(onHide);
    }

    private void onHide()
    {
        m_anchor.SetActive(false);
    }
}
