// The scenes the host builds when the game loads them: a plain list of the root objects each scene would
// hold, the game script each carries, and the objects the scripts find by name. No art, no layout.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	static List<GameObject> s_roots = new List<GameObject>();

	public static void Register()
	{
		EngineHost.RegisterScene("boot", Boot);
		EngineHost.RegisterScene("login", Login);
		EngineHost.RegisterScene("loading", Loading);
		EngineHost.RegisterScene("main", Map);
		EngineHost.RegisterScene("game", Game);
	}

	static void Boot()
	{
		GameObject global = Root("GlobalObject", typeof(DataManager), typeof(PluginManager), typeof(Notify), typeof(LogUploader), typeof(ArcMsgRecieverAndroid));
		Child(global, "ReleaseSetting", typeof(ReleaseSetting));
		Child(global, "cheat", typeof(CheatManager));
		DataManager data = global.GetComponent<DataManager>();
		data.m_useItems = new[] { "PlusStep_7", "AddEatColor", "PlusTime", "ExtraScore", "Resort", "Hammer", "ChocoStoper", "TimeStoper", "HammerBig" };
		data.m_storeItems = new[] { "Gold_60", "Gold_330", "Gold_700", "Gold_1500", "Gold_4000" };
		data.m_maxHeartItem = new[] { "Gold_1500", "Gold_4000" };
		CapsAppLaugher laugher = global.AddComponent<CapsAppLaugher>();
		laugher.m_runner = laugher;
		FillAll();
		laugher.m_kiiInit.AppID = "YOUR_KII_APP_ID";
		laugher.m_kiiInit.AppKey = "YOUR_KII_APP_KEY";
	}

	static void Login()
	{
		Root("LoginInit", typeof(LoginInit));
		Root("UILoading", typeof(UILoading));
		UICheckTime checkTime = Root("UICheckTime", typeof(UICheckTime)).GetComponent<UICheckTime>();
		checkTime.m_anchor1 = Child(checkTime.gameObject, "CheckTimePanel", typeof(UIPanel));
		checkTime.m_tween1 = Board(checkTime.m_anchor1, "CheckTimeBoard");
		Clickable(checkTime.m_tween1.gameObject, "ClearDataBtn", checkTime.onPlay);
		Clickable(checkTime.m_tween1.gameObject, "QuitGameBtn", checkTime.onClickQuit);
		UIChangeDevice changeDevice = Root("UIChangeDevice", typeof(UIChangeDevice)).GetComponent<UIChangeDevice>();
		changeDevice.m_tween = Child(changeDevice.gameObject, "ChangeDevicePanel", typeof(UIPanel), typeof(ShowSimpleUIEffect)).GetComponent<ShowSimpleUIEffect>();
		Clickable(changeDevice.m_tween.gameObject, "MoveAccountBtn", changeDevice.onOK);
		Clickable(changeDevice.m_tween.gameObject, "PlayAsGuestBtn", changeDevice.onClose);
		FacebookPanel facebook = Root("FacebookPanel", typeof(FacebookPanel)).GetComponent<FacebookPanel>();
		facebook.m_anchor = Child(facebook.gameObject, "FacebookAnchor", typeof(UIPanel));
		facebook.m_tween = Board(facebook.m_anchor, "FacebookBoard");
		Clickable(facebook.m_tween.gameObject, "ConnectBtn", facebook.onClickFacebook);
		Clickable(facebook.m_tween.gameObject, "FacebookCloseBtn", facebook.onClick);
		UIFacebookBind bind = Root("UIFacebookBind", typeof(UIFacebookBind)).GetComponent<UIFacebookBind>();
		bind.m_anchor = Child(bind.gameObject, "FacebookBindPanel", typeof(UIPanel));
		bind.m_tween = Board(bind.m_anchor, "FacebookBindBoard");
		Clickable(bind.m_tween.gameObject, "PolicyBtn", bind.onPolicy);
		Clickable(bind.m_tween.gameObject, "FacebookBindOK", bind.onClick);
		UITip tip = Root("UITip", typeof(UITip)).GetComponent<UITip>();
		tip.m_tipAnchor = Child(tip.gameObject, "TipPanel", typeof(UIPanel));
		tip.m_tipText = Child(tip.m_tipAnchor, "TipText", typeof(UILabel)).GetComponent<UILabel>();
		UIPopup popup = Root("UIPopup", typeof(UIPopup)).GetComponent<UIPopup>();
		popup.m_anchor = Child(popup.gameObject, "PopupPanel", typeof(UIPanel));
		popup.m_tween = Board(popup.m_anchor, "PopupBoard");
		popup.m_text = Child(popup.m_tween.gameObject, "PopupText", typeof(UILabel)).GetComponent<UILabel>();
		popup.m_okBtn = Clickable(popup.m_tween.gameObject, "PopupOK", popup.onOk);
		popup.m_yesBtn = Clickable(popup.m_tween.gameObject, "PopupYes", popup.onOk);
		popup.m_cancelBtn = Clickable(popup.m_tween.gameObject, "PopupNo", popup.onCancel);
		Root("LoadingPanel");
		FillAll();
	}

	// A login panel's board, which shows and hides with its effect
	static ShowSimpleUIEffect Board(GameObject panel, string name)
	{
		return Child(panel, name, typeof(ShowSimpleUIEffect)).GetComponent<ShowSimpleUIEffect>();
	}

	// A button whose click runs the handler it is wired to
	static GameObject Clickable(GameObject parent, string name, EventDelegate.Callback onClick)
	{
		GameObject button = Child(parent, name, typeof(UIButton));
		EventDelegate.Set(button.GetComponent<UIButton>().onClick, onClick);
		return button;
	}

	static void Loading()
	{
		GameObject all = Root("LoadingPanel", typeof(LoadingState), typeof(UILoading), typeof(TweenAlpha));
		Child(all, "LoadingAnim", typeof(LoadingAnim)).GetComponent<LoadingAnim>().m_time = 0.1f;
		LoadingState state = all.GetComponent<LoadingState>();
		state.m_all = all;
		state.m_loading = all.GetComponent<UILoading>();
		state.m_loading.m_isLoadingScene = true;
		state.m_tween = all.GetComponent<TweenAlpha>();
		state.m_tween.enabled = false;
		state.m_tween.duration = 0.3f;
		state.m_tween.AddOnFinished(state.onTweenBackOver);
		FillAll();
	}

	static void Map()
	{
		Root("MainSceneState", typeof(MainSceneState));
		GameObject uiCamera = Root("Camera", typeof(Camera), typeof(UICamera));

		// The 3D map lies apart from the UI, so rays of the UI camera (CameraRay, UIMask) never reach it. The
		// stages climb away from the camera in z and stand apart on the screen (the view is 100 units high)
		GameObject map = Root("Map3D");
		GameObject target = Child(map, "CameraTarget", typeof(TweenPosition));
		GameObject camera3D = Child(target, "Camera3D", typeof(Camera), typeof(TweenPosition), typeof(CameraRay));
		camera3D.transform.localPosition = new Vector3(0, 0, -200);
		camera3D.GetComponent<Camera>().orthographicSize = 50;
		TweenPosition zoom = camera3D.GetComponent<TweenPosition>();
		zoom.from = zoom.to = camera3D.transform.localPosition;
		zoom.enabled = false;
		CameraAttach attach = Add<CameraAttach>(map, "camera3DAnchor");
		attach.m_attach = target.transform;
		camera3D.GetComponent<CameraRay>().m_attach = attach;
		camera3D.GetComponent<CameraRay>().m_rayTestCamera = new[] { uiCamera.GetComponent<Camera>() };
		GameObject windmill = Child(map, "mission01_windmill2", typeof(Animator));
		Child(windmill, "mission01_windmill1", typeof(BoxCollider));
		windmill.transform.localPosition = new Vector3(-28, 42, 150);
		GameObject stages = Child(map, "StageObjs");
		for (int i = 1; i <= GlobalVars.TotalStageCount; i++)
		{
			GameObject stage = Child(stages, "Stage" + i, typeof(BoxCollider));
			stage.GetComponent<BoxCollider>().size = new Vector3(4, 4, 1);
			StageAnim anim = Add<StageAnim>(stage, "Anim");
			anim.m_hide = Add<TweenScale>(anim.gameObject, "Hide");
			anim.m_show = Add<TweenScale>(anim.gameObject, "Show");
			anim.m_hide.SetOnFinished(anim.onHide);
			anim.m_show.SetOnFinished(anim.onShow);
			for (int s = 1; s <= 3; s++)
			{
				Child(stage, "Star" + s);
			}
			if (i == 1)
			{
				StageButton(stage, "StageObj", typeof(StageNumber3D));
			}
			int row = (i - 1) / 3, column = row % 2 == 0 ? (i - 1) % 3 : 2 - (i - 1) % 3;
			stage.transform.localPosition = new Vector3(column * 20 - 20, row * 20 - 30, i * 100);
		}
		StageButton(map, "StoryStageObj", typeof(MeshAtlas));
		GameObject head = Child(map, "HeadObj", typeof(FlipMap));
		head.GetComponent<FlipMap>().m_type = FlipMapType.scale;
		Child(head, "Point");
		GameObject help = Child(map, "LevelHelpEffect", typeof(ParticleSystem));
		Child(help, "LevelHelpEffect02", typeof(ParticleSystem));
		Child(help, "REF_064", typeof(Animator));
		// The daily gold cloud, a button on the map, and the places it may move to
		UICloudsDropItems cloud = Add<UICloudsDropItems>(map, "GoldCloud");
		cloud.isGoldCloud = true;
		EventDelegate.Set(cloud.gameObject.AddComponent<UIButton>().onClick, cloud.OnCloudClicked);
		for (int i = 0; i < 3; i++)
		{
			Add<GoldCloudPos>(map, "GoldCloudPos" + i).transform.localPosition = new Vector3(i * 20 - 20, 45, 300 + i * 300);
		}
		map.transform.position = new Vector3(0, 1000, 0);

		MapController controller = Root("MapController", typeof(MapController)).GetComponent<MapController>();
		controller.m_expanseTween = target.GetComponent<TweenPosition>();
		// Init replaces the own head; until then it is one with its picture
		controller.m_SelfHead = Add<UIFriendIcon3D>(controller.gameObject, "m_SelfHead");
		Child(controller.m_SelfHead.gameObject, "Icon", typeof(MeshRenderer));
		SceneSetting setting = Root("SceneSetting", typeof(SceneSetting)).GetComponent<SceneSetting>();
		setting.m_animationStart = new float[] { 0f };
		setting.m_fogOffset = Add<TweenPosition>(setting.gameObject, "m_fogOffset");
		setting.m_ambient = Color.white;
		UIMask mask = Root("UIMask", typeof(UIMask)).GetComponent<UIMask>();
		mask.m_collider = Add<BoxCollider>(mask.gameObject, "m_collider");
		mask.m_collider.size = new Vector3(100, 100, 1);

		// The area animation: its text, the button that starts the expansion and a tween at each step
		UIMapAnim mapAnim = Root("UIMapAnim", typeof(UIMapAnim)).GetComponent<UIMapAnim>();
		mapAnim.m_anchor = Child(mapAnim.gameObject, "AreaAnchor", typeof(UIPanel));
		mapAnim.m_title = Add<UILabel>(mapAnim.m_anchor, "AreaTitle");
		mapAnim.m_subTitle = Add<UILabel>(mapAnim.m_anchor, "AreaSubTitle");
		mapAnim.m_des = Add<UILabel>(mapAnim.m_anchor, "AreaDes");
		mapAnim.m_btn = Clickable(mapAnim.m_anchor, "AreaBtn", mapAnim.onClickBtn).GetComponent<UIButton>();
		mapAnim.m_hand = Child(mapAnim.m_anchor, "AreaHand");
		GameObject body = Child(mapAnim.m_anchor, "AreaBody");
		mapAnim.m_bodys = new[] { body };
		mapAnim.m_icons = new[] { Add<UITexture>(body, "AreaIcon") };
		mapAnim.m_questions = new[] { Child(body, "AreaQuestion") };
		mapAnim.m_showTweens = new UITweener[] { Add<TweenAlpha>(body, "AreaShow") };
		mapAnim.m_blackTweens = new UITweener[] { Add<TweenAlpha>(mapAnim.m_anchor, "AreaBlack") };

		UIMaxHeartPop maxHeart = Root("UIMaxHeartPop", typeof(UIMaxHeartPop)).GetComponent<UIMaxHeartPop>();
		maxHeart.m_anchor = Child(maxHeart.gameObject, "MaxHeartAnchor", typeof(UIPanel));
		Clickable(maxHeart.m_anchor, "MaxHeartCloseBtn", maxHeart.close);

		// The locked story stage: keys from friends, a gold key bought with gold, or three searched items
		UIUnlockStage unlock = Root("UIUnlockStage", typeof(UIUnlockStage)).GetComponent<UIUnlockStage>();
		GameObject panel = Child(unlock.gameObject, "UnlockStageAnchor", typeof(UIPanel), typeof(ShowSimpleUIEffect));
		unlock.m_anchor = panel;
		unlock.m_tween = panel.GetComponent<ShowSimpleUIEffect>();
		unlock.m_texture = Add<UITexture>(panel, "Door");
		unlock.m_coinNum = Add<UILabel>(panel, "UnlockCoinNum");
		unlock.m_loading = Child(panel, "KeyLoading");
		unlock.m_itemBtns = new[] { Clickable(panel, "AskFriendBtn", unlock.onAskFriend).GetComponent<UIButton>(),
			Clickable(panel, "GoldKeyBtn", unlock.onGoldKey).GetComponent<UIButton>(), Clickable(panel, "SearchBtn", unlock.onItem).GetComponent<UIButton>() };
		unlock.m_unlockBtns = new[] { Clickable(panel, "UnlockBronzeBtn", unlock.onUnlockBronze).GetComponent<UIButton>(),
			Clickable(panel, "UnlockGoldBtn", unlock.onUnlockGold).GetComponent<UIButton>(), Clickable(panel, "UnlockItemBtn", unlock.onUnlockItem).GetComponent<UIButton>() };
		unlock.m_facebookIcon = Add<UILabel>(unlock.m_itemBtns[0].gameObject, "AskFriendText");
		unlock.m_bronzeNumText = Add<UILabel>(panel, "BronzeKeyNum");
		unlock.m_goldNumText = Add<UILabel>(panel, "GoldKeyNum");
		unlock.m_btnPrice = Add<UILabel>(unlock.m_itemBtns[1].gameObject, "GoldKeyBtnPrice");
		unlock.m_itemNumText = Add<UILabel>(panel, "ItemNum");
		Clickable(panel, "UnlockCloseBtn", unlock.onClose);
		GameObject confirm = Child(panel, "GoldKeyConfirm", typeof(ShowSimpleUIEffect));
		unlock.m_confirmTween = confirm.GetComponent<ShowSimpleUIEffect>();
		unlock.m_goldKeyPrice = Add<UILabel>(confirm, "GoldKeyPrice");
		unlock.m_buyKeyBtn = Clickable(confirm, "BuyGoldKeyBtn", unlock.doBuyGoldKey);
		unlock.m_loadingBtn = Child(confirm, "BuyGoldKeyLoading");
		Clickable(confirm, "CancelBuyBtn", unlock.onCancelBuy);
		unlock.m_doorEffect = Child(unlock.gameObject, "DoorEffect");
		UIUnlockSearch search = Add<UIUnlockSearch>(unlock.gameObject, "UnlockSearch");
		search.gameObject.AddComponent<UIPanel>();
		search.m_tween = search.gameObject.AddComponent<ShowSimpleUIEffect>();
		search.m_progress = Add<UISprite>(search.gameObject, "SearchProgress");
		search.m_dots = new[] { Add<UISprite>(search.gameObject, "SearchDot1"), Add<UISprite>(search.gameObject, "SearchDot2"), Add<UISprite>(search.gameObject, "SearchDot3") };
		search.m_timerObj = Child(search.gameObject, "SearchWait");
		search.m_timer = Add<UILabel>(search.m_timerObj, "SearchTimer");
		search.m_startBtn = Clickable(search.gameObject, "SearchStartBtn", search.onClickStart).GetComponent<UIButton>();
		Clickable(search.gameObject, "SearchCloseBtn", search.onClickClose);
		unlock.m_searchPanel = search;

		// The purchase through the server: waits for the answer, or shows the failure with its button
		UIBuyConnect connect = Root("UIBuyConnect", typeof(UIBuyConnect)).GetComponent<UIBuyConnect>();
		connect.m_anchor = Child(connect.gameObject, "BuyConnectAnchor", typeof(UIPanel), typeof(ShowSimpleUIEffect));
		connect.m_tween = connect.m_anchor.GetComponent<ShowSimpleUIEffect>();
		connect.m_icon = Add<UISprite>(connect.m_anchor, "BuyConnectIcon");
		connect.m_slash = Child(connect.m_icon.gameObject, "BuyConnectSlash");
		connect.m_text = Add<UILabel>(connect.m_anchor, "BuyConnectText");
		connect.m_loading = Child(connect.m_anchor, "BuyConnectLoading");
		connect.m_finish = Child(connect.m_anchor, "BuyConnectFinish");
		Clickable(connect.m_finish, "BuyConnectOkBtn", connect.onClick);

		// The panels of the map's buttons (their jobs are issue 7's): each wants its anchor, tweens and cell
		UISkill skill = Root("UISkill", typeof(UISkill)).GetComponent<UISkill>();
		skill.m_anchor = Child(skill.gameObject, "SkillAnchor");
		skill.m_layout = Add<UIPanel>(skill.m_anchor, "SkillList");
		skill.m_bgBackTween = Add<TweenAlpha>(skill.gameObject, "m_bgBackTween");
		skill.m_cellPrefab = Template(skill.gameObject, "SkillCell", typeof(UISkillIconCell));
		skill.m_cellPrefab.GetComponent<UISkillIconCell>().m_skillPanel = skill;
		skill.m_cellPrefab.GetComponent<UISkillIconCell>().m_newTween = Add<TweenAlpha>(skill.m_cellPrefab, "m_newTween");
		skill.m_toturial = Add<SkillPanelTutorial>(skill.gameObject, "m_toturial");
		skill.m_toturial.m_moonPanel = Add<MoonTutorialPanel>(skill.m_toturial.gameObject, "m_moonPanel");
		skill.m_toturial.m_moonPanel.m_tutorial = skill.m_toturial;
		UIStorePanel store = Root("UIStorePanel", typeof(UIStorePanel)).GetComponent<UIStorePanel>();
		store.m_anchor = Child(store.gameObject, "StoreAnchor");
		Child(store.m_anchor, "okBtn");
		store.m_prefab = Template(store.gameObject, "StoreCell", typeof(UIStoreCell));
		UIAchivePanel achive = Root("UIAchivePanel", typeof(UIAchivePanel)).GetComponent<UIAchivePanel>();
		achive.m_anchor = Child(achive.gameObject, "AchiveAnchor");
		achive.m_dragPanel = Add<UIPanel>(achive.m_anchor, "AchiveList");
		achive.m_cellPrefab = Template(achive.gameObject, "AchiveCell", typeof(UIAchiveCell));
		UIAskFriends ask = Root("UIAskFriends", typeof(UIAskFriends)).GetComponent<UIAskFriends>();
		ask.m_anchor = Child(ask.gameObject, "AskFriendsAnchor");
		ask.m_collider = Add<BoxCollider>(ask.m_anchor, "m_collider");
		foreach (Type type in new[] { typeof(UIBuyItem), typeof(UIInventory), typeof(UIQuestPanel),
			typeof(UIInvitePopup), typeof(UIMailPanel), typeof(UIGift), typeof(UIProclamation), typeof(UIUnlockItem), typeof(UIPlayerLevelUp), typeof(UISkillConnect),
			typeof(UITip), typeof(UIPopup), typeof(UILoading) })
		{
			Root(type.Name, type);
		}
		FillAll();
	}

	static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name, typeof(T)).GetComponent<T>();
	}

	// A cell the panel clones, kept under an inactive holder as a prefab would be
	static GameObject Template(GameObject panel, string name, Type type)
	{
		GameObject holder = Child(panel, "Prefabs");
		holder.SetActive(false);
		return Child(holder, name, type);
	}

	static void Game()
	{
		Root("CameraUI", typeof(Camera), typeof(UICamera));
		Root("Camera", typeof(Camera));
		Root("FlyEffect", typeof(UISprite), typeof(TweenPosition));
		foreach (Type type in new[] { typeof(GameQuestHandler), typeof(GameBgController), typeof(SpecialBlockGeneratingEffect), typeof(MoonScrapCopy), typeof(SetGameEndData),
			typeof(GameRay), typeof(UIQuestPanel), typeof(UIBuyItem), typeof(UIBuyConnect), typeof(UIUnlockItem), typeof(UIPlayerLevelUp), typeof(UIGift), typeof(UITip), typeof(UIPopup), typeof(UILoading) })
		{
			Root(type.Name, type);
		}
		FillAll();
	}

	// The template stage button: its number and the two map points
	static void StageButton(GameObject parent, string name, Type number)
	{
		GameObject button = Child(parent, name);
		Child(button, "Number", number);
		Child(button, "Point", typeof(MeshAtlas));
		Child(button, "labelBg", typeof(MeshAtlas));
	}

	static GameObject Root(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		s_roots.Add(go);
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		return go;
	}

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = Root(name, components);
		go.transform.parent = parent.transform;
		return go;
	}

	// Wires the roots this scene made, before their Awake runs
	static void FillAll()
	{
		foreach (GameObject root in s_roots)
		{
			if (root.transform.parent == null)
			{
				Inspector.Fill(root);
			}
		}
		s_roots.Clear();
	}
}
