/*
 * Drives a map intro panel through two animation phases that share one finish counter. show()
 * fills titles and character icons from MapData and plays the pre-button tweens. The button click
 * plays the show tweens and counts them down, and when the count reaches zero it asks
 * MapController to expand the map. finishExpanse() then plays the black tweens and counts those
 * down; at zero the panel closes, notifies MapController and drops the icon textures. Because the
 * counter is reused, the two phases must not overlap.
 */
using UnityEngine;

public class UIMapAnim : MonoBehaviour {
	/// <summary>
	/// Set in Awake and read by other code through Instance.
	/// </summary>
	private static UIMapAnim m_instance;
	public UITweener[] m_blackTweens;
	public UITweener[] m_showTweens;
	public UITweener[] m_tweensBeforeBtn;
	public UITweener[] m_midTweens;
	public UITexture[] m_icons;
	public GameObject[] m_questions;
	public GameObject[] m_bodys;
	public GameObject m_anchor;
	public float m_commanDelay;

	public UILabel m_title;
	public UILabel m_subTitle;
	public UILabel m_des;
	public UIButton m_btn;
	public GameObject m_hand;
	public UISprite[] m_snapSprites;
	/// <summary>
	/// Number of tweens still running in the current phase. It is decremented by onTweenFinish or
	/// onBlackTweenFinish, and whichever reaches zero triggers that phase's next step.
	/// </summary>
	private int m_finishCount;

	public static UIMapAnim Instance {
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
		m_anchor.SetActive(false);
		for (int i = 0; i < m_showTweens.Length; ++ i) {
			// Adds the shared delay once per Awake. Each show tween is disabled so that it waits
			// for the button click.
			m_showTweens[i].delay += m_commanDelay;
			m_showTweens[i].enabled = false;
		}
		m_btn.enabled = false;
	}
	// Use this for initialization
	void Start () {
	
	}

	public void onClickBtn() {
		// The count starts at zero and only tweens active in the hierarchy are counted. This
		// presumably matches the tweens that will actually report finishing, so a hidden body's
		// tween does not stall the count.
		m_finishCount = 0;
		m_btn.enabled = false;
		foreach (UITweener t in m_showTweens) {
			t.ResetToBeginning();
			t.SetOnFinished(onTweenFinish);
			t.PlayForward();
			if (t.gameObject.activeInHierarchy) {
				++ m_finishCount;
			}
		}
	}

	// Update is called once per frame
	void Update () {
		foreach (UISprite s in m_snapSprites) {
			// Snaps sprite sizes to their textures every frame, so that scaling tweens keep them
			// pixel-exact.
			s.MakePixelPerfect ();
		}
	}
	public void finishExpanse() {
		foreach (UITweener t in m_blackTweens) {
			t.PlayForward();
		}
		// Arms the counter for the close phase, one decrement per black tween through
		// onBlackTweenFinish.
		m_finishCount = m_blackTweens.Length;
	}
	public void playMid() {
		for (int i = 0; i < m_midTweens.Length; ++ i) {
			m_midTweens[i].ResetToBeginning();
			m_midTweens[i].Play();
		}
	}

	private void onBeforeBtnFinish() {
	}

	public void show(MapData data) {
		IsShow = true;
		m_btn.enabled = true;
		// The hand hint appears only for level 1 or lower.
		if (data.m_level <= 1) {
			m_hand.SetActive(true);
		} else {
			m_hand.SetActive(false);
		}
		UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().HideWindow();
		m_anchor.SetActive(true);
		m_title.text = Localization.Get(data.m_title);
		m_subTitle.text = Localization.Get(data.m_subTitle);
		m_des.text = Localization.Get(data.m_des);
		// Rewinds the black tweens and hooks their finish to onBlackTweenFinish now, so that
		// finishExpanse only has to play them.
		foreach (UITweener t in m_blackTweens) {
			t.ResetToBeginning();
			t.enabled = false;
			t.SetOnFinished(onBlackTweenFinish);
		}
		foreach (UITweener t in m_tweensBeforeBtn) {
			t.ResetToBeginning();
			t.enabled = false;
		}
		for (int i = 0; i < m_midTweens.Length; ++ i) {
			m_midTweens[i].enabled = false;
		}

		// Each body slot is shown only if MapData supplies an icon for it, and the remaining slots
		// are hidden. The m_bodys, m_icons and m_questions arrays are indexed in parallel.
		for (int i = 0; i < m_bodys.Length; ++ i) {
			if (i < data.m_icons.Length) {
				m_bodys[i].SetActive(true);
				Texture2D tex = Resources.Load<Texture2D>(data.m_icons[i]);
				float curScale = UIDialog.getCharacterScale(data.m_icons[i]);
				m_icons[i].mainTexture = tex;
				// The icon size is the texture size times the character scale. For example, a
				// scale of 0.5 on a 200×300 texture gives 100×150.
				m_icons[i].SetDimensions((int)(curScale * tex.width), (int)(curScale * tex.height));
				// A missing m_isBlack entry counts as not black. A black entry tints the icon
				// black and shows a question mark.
				if (data.m_isBlack.Length > i && data.m_isBlack[i]) {
					m_questions[i].SetActive(true);
					Vector3 v = m_questions[i].transform.localPosition;
					// Puts the question mark at half the scaled height. With a scale of 0.5 and a
					// height of 300, y is 75.
					v.y = curScale * tex.height / 2;
					m_questions[i].transform.localPosition = v;
					m_icons[i].color = Color.black;
				} else {
					m_icons[i].color = Color.white;
					m_questions[i].SetActive(false);
				}
			} else {
				m_bodys[i].SetActive(false);
			}
		}
		foreach (UITweener t in m_tweensBeforeBtn) {
			t.ResetToBeginning();
			t.PlayForward();

		}
	}
	public void onBlackTweenFinish() {
		--m_finishCount;
		// Runs once all black tweens have finished. It hides the panel and releases the icon
		// textures.
		if (m_finishCount == 0) {
			m_anchor.SetActive(false);
			IsShow = false;
			MapController.Instance.closeAnimWindow();
			for (int i = 0; i < m_icons.Length; ++ i) {
				m_icons[i].mainTexture = null;
			}
		}
	}

	public void onTweenFinish() {
		--m_finishCount;
		// Runs once all counted show tweens have finished.
		if (m_finishCount == 0) {
			MapController.Instance.startExpanseMap();
		}
	}
}
