/*
 * Shows the current stage's goal when the window opens, then, when it hides, flies copies of the
 * goal icons up to the matching icons in the game header. OnShow fills the goal boards through
 * UIGameHead's static helpers, which also return the names of the child objects to fly. OnHide
 * clones those children, tweens each clone toward the header icon found by the same name, and
 * ClearFlyIcons destroys the clones. A tap on the background closes the window only after the show
 * effect has finished, then speeds up the game start. A goal-specific sound plays half a second
 * after showing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIStageTarget : UIWindow {

	private Transform m_targetBoard;
	private Transform m_stepLimitBoard;
	private Transform m_timeLimitBoard;
	/// <summary>
	/// Three slots filled in OnCreate from the children CollectCount1..3 and Icon1..3.
	/// </summary>
	private UILabel[] collectLabel = new UILabel[3];
	private UISprite[] collectIcon = new UISprite[3];
	/// <summary>
	/// Child names returned by UIGameHead.SetStageTargetUI; each one is cloned and flown, and the
	/// same name is used to find the header icon it flies to.
	/// </summary>
	private List<string> flyItemNames = new List<string>();
	/// <summary>
	/// Clones currently in flight, paired by index with their header targets; emptied by
	/// ClearFlyIcons.
	/// </summary>
	private List<GameObject> flys = new List<GameObject> ();
	/// <summary>
	/// False from OnShow until the show effect ends, so early taps on the background are ignored.
	/// </summary>
	private bool m_can_click;
	public override void OnCreate()
	{
		base.OnCreate();
		// Init the child data in Prefab UIStageTarget.
		
		m_targetBoard = GetChildComponent<Transform>("TargetBoard");
		m_stepLimitBoard = GetChildComponent<Transform>("StepLimitBoard");
		m_timeLimitBoard = GetChildComponent<Transform>("TimeLimitBoard");
		AddChildComponentMouseClick("Background", onClickBtn);
		for(int i=0;i<3;i++) {
			collectLabel[i] = GetChildComponent<UILabel>("CollectCount"+(i+1));
			collectIcon[i] = GetChildComponent<UISprite>("Icon"+(i+1));
		}
		
	}

	public void onClickBtn() {
		if (m_can_click) {
			HideWindow();
			// GameLogic may not exist yet, so the speed-up is guarded.
			if(GameLogic.Singleton!=null)
			{
				GameLogic.Singleton.AccelerateStart();
			}
		}
	}

	public override void OnHide() {
		base.OnHide ();
		ShowFlyAnimation ();
		// Half a second after hiding, the header is allowed to show its buff for the target flag.
		Timer.AddDelayFunc (0.5f, () => {
			UIGameHead uiGameHead = UIWindowManager.Singleton.GetUIWindow<UIGameHead>();
			uiGameHead.m_uiBuff.setCanShowBuff(ShowBuffFlag.target);
		});
	}

	public override void OnShowEffectPlayOver()
	{
		base.OnShowEffectPlayOver();
		m_can_click = true;
	}

	public override void OnShow()
	{
		base.OnShow();
		m_can_click = false;
		// All three boards are turned off and only the goal board is turned back on; the limit
		// text goes into stepText when StepLimit is above zero, and into timeText otherwise.
		m_targetBoard.gameObject.SetActive(false);
		m_stepLimitBoard.gameObject.SetActive(false);
		m_timeLimitBoard.gameObject.SetActive(false);
		m_targetBoard.gameObject.SetActive(true);
		// Data show.
		StageData stageData = GlobalVars.CurStageData;
		SetStageTargetData();
		PlaySound ();
		if (stageData.StepLimit > 0)
		{
			UILabel label = GetChildComponent<UILabel>("stepText");
			label.text = string.Format (Localization.Get("target_step"), stageData.StepLimit.ToString ());
		}
		else
		{
			UILabel label = GetChildComponent<UILabel>("timeText");
			label.text = string.Format (Localization.Get("target_time"), stageData.TimeLimit.ToString ());
			
		}
	}

	private static void PlaySound()
		{
			StageData stageData = GlobalVars.CurStageData;
			string sound_id = "ScoreOP";
			// The time-limit sound overrides the default, and a matching goal type overrides both:
			// a timed Collect stage plays CollectOP.
			if (stageData.TimeLimit > 0) {
				sound_id = "TimeLimitOP";
			}
			
			switch (stageData.Target) {
			case GameTarget.BringFruitDown:
				sound_id = "DiamondOP";
				break;
			case GameTarget.ClearChoco:
				sound_id = "FlowOP";
				break;
			case GameTarget.ClearJelly:
				sound_id = "IceOP";
				break;
			case GameTarget.Collect:
				sound_id = "CollectOP";
				break;
			}
			Timer.AddDelayFunc (0.5f, () => {
				// UseSFX is read when the delay fires, so muting within that half second
				// suppresses the sound.
				if(GlobalVars.UseSFX){
				AudioController.Play(sound_id);
				}
				}
			);
		}


	public void SetStageTargetData() {
		flyItemNames.Clear ();
		GameObject fruitBoard = GetChildComponent<Transform>("newFruitBoard").gameObject;
		GameObject collectBoard = GetChildComponent<Transform>("newCollectBoard").gameObject;
		GameObject jellyBoard = GetChildComponent<Transform>("newJellyBoard").gameObject;
		GameObject scoreBoard = GetChildComponent<Transform>("newScoreBoard").gameObject;
		GameObject chocoBoard = GetChildComponent<Transform>("newClearChocoBoard").gameObject;
		Transform[] flyItems = new Transform[3];
		UISprite[] flyItemIcons = new UISprite[3];
		UILabel[] currentCount = new UILabel[3];
		UILabel[] totalCount = new UILabel[3];
		for(int i=0;i<3;i++) {
			flyItems[i] = GetChildComponent<Transform>("GameObject"+i);
			flyItemIcons[i] = GetChildComponent<UISprite>("Collect"+i);
			currentCount[i] = GetChildComponent<UILabel>("CollectLabel"+i);
			totalCount[i] = GetChildComponent<UILabel>("CollectLabelTotal"+i);
		}
		// The returned names replace the cleared list and drive ShowFlyAnimation on hide.
		flyItemNames = UIGameHead.SetStageTargetUI (mUIObject, fruitBoard, jellyBoard, scoreBoard, collectBoard, chocoBoard, flyItems, flyItemIcons, false);
		UIGameHead.RefreshTargetText(fruitBoard, jellyBoard, chocoBoard, currentCount, totalCount);
	}

	private void ShowFlyAnimation() {
		UIGameHead uiGameHead = UIWindowManager.Singleton.GetUIWindow<UIGameHead> ();
		List<GameObject> toFlies = new List<GameObject>();
		for (int i=0; i<flyItemNames.Count; i++) {
			GameObject toFly = GetChildComponent<Transform>(flyItemNames[i]).gameObject;
			// Each clone starts at the original's world position under the same parent; Unity
			// keeps the world position when the parent changes below, so the tween starts where
			// the icon was.
			GameObject fly = UnityEngine.Object.Instantiate (toFly) as GameObject;
			fly.transform.parent = toFly.transform.parent;
			fly.transform.localScale = toFly.transform.localScale;
			fly.transform.position = toFly.transform.position;
			flys.Add(fly);
			toFly = uiGameHead.GetIcons(flyItemNames[i]);
			toFlies.Add(toFly);
		}
		TweenerData tweenPosData = GetChildComponent<TweenerData> ("flyingTweenerPosition");
		TweenerData tweenScaleData = GetChildComponent<TweenerData> ("flyingTweenerScale");
		TweenerData tweenAlphaData = GetChildComponent<TweenerData> ("flyingTweenerAlpha");
		for (int i=0; i<flys.Count; i++) {
			GameObject fly = flys[i];
			// The clone's copied TweenScale is removed at once, so only the TweenScale added below
			// drives its scale.
			UnityEngine.Object.DestroyImmediate(fly.GetComponent<TweenScale>());
			FlyIcon flyIcon = fly.AddComponent<FlyIcon>();
			fly.transform.parent = toFlies[i].transform.parent;
			flyIcon.m_target = toFlies[i].transform;
			flyIcon.m_flyTime = tweenPosData.duration;
			// Add TweenPosition
			TweenPosition tweenPos = fly.AddComponent<TweenPosition>();
			tweenPosData.SetToTweenPosition(tweenPos);
			tweenPos.from = fly.transform.localPosition;
			// Add TweenScale
			TweenScale tweenScale = fly.AddComponent<TweenScale>();
			tweenScaleData.SetToTweenScale(tweenScale);
			tweenScale.from = Vector3.zero;
			tweenScale.to = fly.transform.localScale;
			TweenAlpha tweenAlpha = fly.AddComponent<TweenAlpha>();
			tweenAlphaData.SetToAlpha(tweenAlpha);
			tweenAlpha.from = 0;
			tweenAlpha.to = 1f;
			
			flyIcon.m_tweens = new UITweener[]{tweenPos, tweenScale};
			// Every clone gets the same callback, which destroys all clones in flys and empties
			// the list.
			flyIcon.m_finishCallback = ClearFlyIcons;
			flyIcon.startFly();
		}
	}

	private void ClearFlyIcons()
	{
		for (int i=0; i<flys.Count; i++) {
			GameObject fly = flys[i];
			UnityEngine.Object.Destroy(fly);
		}
		flys.Clear ();
	}
}
