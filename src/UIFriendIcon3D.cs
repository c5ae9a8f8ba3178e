/*
 * Drives a 3D friend avatar with an Icon child and a loading child, swapping between a loading
 * texture and the loaded picture, and can pin its scale every frame.
 */
using UnityEngine;

public class UIFriendIcon3D : MonoBehaviour
{
	private Transform mIcon;
	private Transform mLoading;
	private bool mInLoading;
	
	public bool m_isResetScale = false;
	
	void Awake()
	{
		mIcon = transform.Find("Icon");

		mLoading = transform.Find("loading");
		
		mInLoading = false;
        {
 			mIcon.gameObject.SetActive(true);
			if (mLoading != null)
			{
				mLoading.gameObject.SetActive(false);
			}
        }
	}

    void Update()
    {
        if (m_isResetScale)
        {
            // This is reapplied every frame while the flag is set, overriding any scale set
            // elsewhere.
            transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        }
    }
	
	void OnDestroy()
	{
        LoginManager.Instance.removeCallback(onFinishLoadIcon);
	}
	
	public void onFinishLoadIcon(Texture2D tex)
	{
		SetStatus(false);
		SetTexture(tex);
	}
	
	public void SetTexture(Texture2D tex)
	{
		mIcon.renderer.material.mainTexture = tex;
	}
	
	public void SetToLoading()
	{
		SetStatus(true);
		mLoading.renderer.material.mainTexture = Resources.Load("loading") as Texture2D;
	}
	
	private void SetStatus(bool is_loading)
	{
		// Skips redundant toggles; Awake starts in the not-loading state, so the first
		// SetStatus(false) does nothing.
		if (is_loading == mInLoading)
			return;
		
		mInLoading = is_loading;
		mIcon.gameObject.SetActive(!mInLoading);
		mLoading.gameObject.SetActive(mInLoading);
	}
}
