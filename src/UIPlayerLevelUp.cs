/*
 * Plays a level-up sequence on timers and then closes itself, running a one-shot close callback.
 * show() reads the player's level and finds a skill whose level-1 unlock level matches it. It sets
 * the unlock icon and tip text from that match, the stage number and the parity of the level. The
 * rest of the reveal is staged with Timer delays, and hide() and onHideOver() use m_isShow to
 * decide whether to clear the blocking objects.
 */
using UnityEngine;
using System;

public class UIPlayerLevelUp : MonoBehaviour {
	private static UIPlayerLevelUp m_instance;
	public GameObject m_collider;
	public GameObject m_flowerBg;
	public GameObject m_LevelGroup;
	public GameObject m_unlockSkill;
	public UISprite m_unlockItemIcon;
	public UILabel m_Level;
	public UILabel m_LevelUp;
	public UILabel m_LevelUpTip;
	public GameObject m_hideObj;
	public System.Action m_closeCallback;
	/// <summary>
	/// Default timing: the level group appears at 0.5 s and the unlock at 0.5 + 0.8 = 1.3 s after
	/// show().
	/// </summary>
	public float m_flowerBgDelay = 0.3f;
	public float m_flowerBgDuration = 0.5f;
	public float m_unlockDelay = 0.8f;
	public float delayToHide = 5.5f;

	private bool m_isShow;
	
	public static UIPlayerLevelUp Instance {
		get {
			return m_instance;
		}
	}

	private void Awake() {
		m_instance = this;
		m_isShow = false;
	}


	// Use this for initialization
	void Start () {
		m_hideObj.SetActive(false);
	}

	public void onHideOver() {
		if (!m_isShow) {
			m_collider.SetActive(false);
			m_hideObj.SetActive(false);
		}
	}
	
	public void show() {
		int unlockedSkill = -1;
		m_collider.SetActive(true);
		m_LevelUp.text = Localization.Get("Level_UP");
		m_Level.text = "Lv. " + GlobalVars.m_Player.m_curLevel.ToString();
		m_isShow = true;
		// Checks skill indices 1 through 10 and keeps the first whose unlock level equals the
		// current level. It stays −1 if there is none.
		for (int i=1; i<11; i++) {
			if (GlobalVars.m_Player.m_curLevel == SkillManager.GetSkillConfig(SkillManager.Singleton.intToSkillTypeEnum(i).ToString(), 1).m_LevelToUnlock) {
				unlockedSkill = i;
				break;
			}
		}
		// A match above 1 is shown only past stage 35 on odd levels. Index 1 needs only the stage
		// check, and any other case clears the icon and tip.
		if (unlockedSkill > 1 && GlobalVars.CurStageNum > 35 && GlobalVars.m_Player.m_curLevel % 2 != 0) {
			m_unlockItemIcon.spriteName = "Skill_" + ((SkillType)unlockedSkill).ToString();
			m_LevelUpTip.text = Localization.Get("Level_UP_UnlockSkill_Tips")+"\n"+ Localization.Get( ((SkillType)unlockedSkill).ToString() );
		} else if (unlockedSkill == 1 && GlobalVars.CurStageNum > 35) {
			m_unlockItemIcon.spriteName = "Skill_AddLinear";
			m_LevelUpTip.text = Localization.Get("Level_UP_UnlockSkill_Tips")+"\n"+ Localization.Get("AddLinear");
		} else {
			m_unlockItemIcon.spriteName = "none";
			m_LevelUpTip.text = string.Empty;
		}

		Timer.AddDelayFunc(1.5f, () => {
			m_hideObj.SetActive(true);
		});
		// The flower background scales to 1 over 0.5 s, starting after m_flowerBgDelay.
		TweenScale ts = TweenScale.Begin(m_flowerBg, 0.5f, new Vector3(1, 1, 1));
		ts.delay = m_flowerBgDelay;
		Timer.AddDelayFunc(m_flowerBgDuration, () => {
			m_LevelGroup.SetActive(true);
			Timer.AddDelayFunc(m_unlockDelay, () => {
				m_unlockSkill.SetActive(true);
			});
		});
		// Closes automatically after delayToHide seconds.
		Timer.AddDelayFunc (delayToHide, onClose);
	}

	public void onClose() {
		if (m_closeCallback != null) {
			m_closeCallback();
			// Cleared after use, so the callback runs at most once per assignment.
			m_closeCallback = null;
		}
		hide();
	}

	public void hide() {
		if (m_isShow) {
			m_isShow = false;
			// onHideOver only clears objects when m_isShow is false, so it is set false first.
			onHideOver();
		}
	}
}
