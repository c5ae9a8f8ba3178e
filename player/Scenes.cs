// The scenes the host builds when the game loads them: a plain list of the root objects each scene would
// hold, the game script each carries, and the objects the scripts find by name. No art, no layout.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each builder makes objects with Root and Child, sets the fields the game scripts read, and ends
/// with FillAll, which lets Inspector give any field still unset an object; so all hand wiring must
/// come before that call.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Every object made since the last FillAll, children included, because Child goes through
	/// Root; FillAll empties it, so each builder sees only its own objects.
	/// </summary>
	static List<GameObject> s_roots = new List<GameObject>();

	/// <summary>
	/// Host.Start calls this before loading "boot", so every name is registered before the game
	/// asks for it; the game's "main" scene is built by Map.
	/// </summary>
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
		// GlobalObject is the only root the boot scene makes; everything else hangs under it, so
		// the one Inspector.Fill run from FillAll reaches all of their scripts.
		GameObject global = Root("GlobalObject", typeof(DataManager), typeof(PluginManager), typeof(Notify), typeof(LogUploader), typeof(ArcMsgRecieverAndroid));
		Child(global, "ReleaseSetting", typeof(ReleaseSetting));
		Child(global, "cheat", typeof(CheatManager));
		DataManager data = global.GetComponent<DataManager>();
		// UIInventory's list in MapPanels repeats these nine use-item ids and adds two moon-scrap
		// ids; the two max-heart items are the last two store items.
		data.m_useItems = new[] { "PlusStep_7", "AddEatColor", "PlusTime", "ExtraScore", "Resort", "Hammer", "ChocoStoper", "TimeStoper", "HammerBig" };
		data.m_storeItems = new[] { "Gold_60", "Gold_330", "Gold_700", "Gold_1500", "Gold_4000" };
		data.m_maxHeartItem = new[] { "Gold_1500", "Gold_4000" };
		// The SMS payment channel: on with GAME_SMS=1, as the carrier-billing build runs; off, Unibill sells
		ZalsaRixSDK sms = Child(global, "ZalsaRixSDK", typeof(ZalsaRixSDK)).GetComponent<ZalsaRixSDK>();
		// Only the exact value "1" turns the component on; an unset variable or any other value
		// leaves it disabled, though its configs below are still filled in.
		sms.enabled = Environment.GetEnvironmentVariable("GAME_SMS") == "1";
		// Nine configs in ascending goodId; the first five carry product ids and the last four an
		// empty one. Sms prefixes each price with a currency sign, so "6" is stored as "￥6".
		sms.m_configs = new[] { Sms("com.ark.jellycraft.gold60", "101", "6"), Sms("com.ark.jellycraft.gold330", "102", "30"), Sms("com.ark.jellycraft.gold700", "103", "60"),
			Sms("com.ark.jellycraft.gold1500", "104", "128"), Sms("com.ark.jellycraft.gold4000", "105", "328"), Sms("", "106", "10"), Sms("", "116", "10"), Sms("", "119", "6"), Sms("", "120", "6") };
		// Added to GlobalObject itself rather than as a child; its runner is set by hand, so
		// FillAll leaves that field alone.
		CapsAppLaugher laugher = global.AddComponent<CapsAppLaugher>();
		laugher.m_runner = Child(global, "Runner", typeof(Runner)).GetComponent<Runner>();
		FillAll();
		// Placed after FillAll, the only step in this method that can give m_kiiInit an object, so
		// the id and key are written into whatever FillAll put there.
		laugher.m_kiiInit.AppID = "YOUR_KII_APP_ID";
		laugher.m_kiiInit.AppKey = "YOUR_KII_APP_KEY";
	}

	static void Login()
	{
		// Each login panel gets its root script, a panel, a board that shows and hides, and
		// buttons whose names are what Host.Click finds through GameObject.Find.
		Root("LoginInit", typeof(LoginInit));
		Root("UILoading", typeof(UILoading));
		UICheckTime checkTime = Root("UICheckTime", typeof(UICheckTime)).GetComponent<UICheckTime>();
		checkTime.m_anchor1 = Child(checkTime.gameObject, "CheckTimePanel", typeof(UIPanel));
		checkTime.m_tween1 = Board(checkTime.m_anchor1, "CheckTimeBoard");
		// Each Clickable call sets one handler, so ClearDataBtn runs checkTime.onPlay and
		// QuestGameBtn's sibling QuitGameBtn runs onClickQuit, both under the board object.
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
		// PopupOK and PopupYes both run onOk and PopupNo runs onCancel; each button object is also
		// kept in its field.
		UIPopup popup = Root("UIPopup", typeof(UIPopup)).GetComponent<UIPopup>();
		popup.m_anchor = Child(popup.gameObject, "PopupPanel", typeof(UIPanel));
		popup.m_tween = Board(popup.m_anchor, "PopupBoard");
		popup.m_text = Child(popup.m_tween.gameObject, "PopupText", typeof(UILabel)).GetComponent<UILabel>();
		popup.m_okBtn = Clickable(popup.m_tween.gameObject, "PopupOK", popup.onOk);
		popup.m_yesBtn = Clickable(popup.m_tween.gameObject, "PopupYes", popup.onOk);
		popup.m_cancelBtn = Clickable(popup.m_tween.gameObject, "PopupNo", popup.onCancel);
		// A bare object with no components, so FillAll has nothing to fill on it.
		Root("LoadingPanel");
		FillAll();
	}

	// A login panel's board, which shows and hides with its effect
	static ShowSimpleUIEffect Board(GameObject panel, string name)
	{
		// Inside Scenes this name resolves to this method, not to the static Board class that
		// prints the grid; the board is a child of the panel carrying only ShowSimpleUIEffect.
		return Child(panel, name, typeof(ShowSimpleUIEffect)).GetComponent<ShowSimpleUIEffect>();
	}

	// A button whose click runs the handler it is wired to
	static GameObject Clickable(GameObject parent, string name, EventDelegate.Callback onClick)
	{
		// EventDelegate.Set clears the button's onClick list before adding, so the button runs
		// exactly this handler; the object is returned so callers can keep it or hang children
		// under it.
		GameObject button = Child(parent, name, typeof(UIButton));
		EventDelegate.Set(button.GetComponent<UIButton>().onClick, onClick);
		return button;
	}

	static void Loading()
	{
		// One root carries the state, the loading view and the fade tween; LoadingState gets all
		// three by hand so FillAll does not give it separate fresh objects.
		GameObject all = Root("LoadingPanel", typeof(LoadingState), typeof(UILoading), typeof(TweenAlpha));
		Child(all, "LoadingAnim", typeof(LoadingAnim)).GetComponent<LoadingAnim>().m_time = 0.1f;
		LoadingState state = all.GetComponent<LoadingState>();
		state.m_all = all;
		state.m_loading = all.GetComponent<UILoading>();
		state.m_loading.m_isLoadingScene = true;
		state.m_tween = all.GetComponent<TweenAlpha>();
		// The fade starts disabled and lasts 0.3 seconds; AddOnFinished appends onTweenBackOver to
		// the tween's finish list, so it runs when the fade ends.
		state.m_tween.enabled = false;
		state.m_tween.duration = 0.3f;
		state.m_tween.AddOnFinished(state.onTweenBackOver);
		FillAll();
	}

	static void Map()
	{
		// The map scene: state and UI camera, the 3D map placed apart, controller and settings,
		// then the panels; the helpers near the end look panels up by name, so the foreach that
		// creates them must run first.
		Root("MainSceneState", typeof(MainSceneState));
		GameObject uiCamera = Root("Camera", typeof(Camera), typeof(UICamera));

		// The 3D map lies apart from the UI, so rays of the UI camera (CameraRay, UIMask) never reach it. The
		// stages climb away from the camera in z and stand apart on the screen (the view is 100 units high)
		GameObject map = Root("Map3D");
		GameObject target = Child(map, "CameraTarget", typeof(TweenPosition));
		GameObject camera3D = Child(target, "Camera3D", typeof(Camera), typeof(TweenPosition), typeof(CameraRay));
		// The camera sits 200 units behind its target, and orthographicSize 50 gives the
		// 100-unit-high view that the stage positions below are laid out in.
		camera3D.transform.localPosition = new Vector3(0, 0, -200);
		camera3D.GetComponent<Camera>().orthographicSize = 50;
		TweenPosition zoom = camera3D.GetComponent<TweenPosition>();
		// from and to are both the camera's own local position and the tween starts disabled, so
		// playing it unchanged leaves the camera where it is.
		zoom.from = zoom.to = camera3D.transform.localPosition;
		zoom.enabled = false;
		// CameraAttach follows the camera target; CameraRay gets it and an array holding only the
		// UI camera for its ray tests.
		CameraAttach attach = Add<CameraAttach>(map, "camera3DAnchor");
		attach.m_attach = target.transform;
		camera3D.GetComponent<CameraRay>().m_attach = attach;
		camera3D.GetComponent<CameraRay>().m_rayTestCamera = new[] { uiCamera.GetComponent<Camera>() };
		GameObject windmill = Child(map, "mission01_windmill2", typeof(Animator));
		Child(windmill, "mission01_windmill1", typeof(BoxCollider));
		// The windmill stands at (-28, 42) and z 150, between stage 1 at z 100 and stage 2 at z
		// 200; its collider is on a separate child.
		windmill.transform.localPosition = new Vector3(-28, 42, 150);
		GameObject stages = Child(map, "StageObjs");
		// Stage1 upward, one per stage count; each has a 4x4 collider, a StageAnim whose hide and
		// show scale tweens get its handlers as finish callbacks, and three star children.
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
				// Only stage 1 carries the StageObj template button with its 3D number.
				StageButton(stage, "StageObj", typeof(StageNumber3D));
			}
			// Three stages a row, snaking: even rows run left to right, odd rows back. Stage 4
			// gives row 1, column 2 - 0 = 2, so (20, -10, 400); stage 5 gives column 1, x = 0.
			// Each stage lies 100 further in z.
			int row = (i - 1) / 3, column = row % 2 == 0 ? (i - 1) % 3 : 2 - (i - 1) % 3;
			stage.transform.localPosition = new Vector3(column * 20 - 20, row * 20 - 30, i * 100);
		}
		// The story stage's template button uses MeshAtlas as its number type instead of
		// StageNumber3D.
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
		// The positions step 20 in x and 300 in z, so GoldCloudPos0 sits at (-20, 45, 300) and
		// GoldCloudPos2 at (20, 45, 900).
		for (int i = 0; i < 3; i++)
		{
			Add<GoldCloudPos>(map, "GoldCloudPos" + i).transform.localPosition = new Vector3(i * 20 - 20, 45, 300 + i * 300);
		}
		// Moved after its children are placed, and every child was positioned locally, so the
		// whole map shifts to y 1000 together.
		map.transform.position = new Vector3(0, 1000, 0);

		MapController controller = Root("MapController", typeof(MapController)).GetComponent<MapController>();
		// The controller's expansion tween is the camera target's TweenPosition, so it moves the
		// target and the camera under it together.
		controller.m_expanseTween = target.GetComponent<TweenPosition>();
		// Init replaces the own head; until then it is one with its picture
		controller.m_SelfHead = Add<UIFriendIcon3D>(controller.gameObject, "m_SelfHead");
		Child(controller.m_SelfHead.gameObject, "Icon", typeof(MeshRenderer));
		SceneSetting setting = Root("SceneSetting", typeof(SceneSetting)).GetComponent<SceneSetting>();
		// Inspector.Fill leaves array fields null, so m_animationStart gets one entry of 0 here;
		// the fog offset tween sits on its own child.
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
		// Each area array gets one entry built on AreaBody, so index 0 of bodies, icons, questions
		// and show tweens refers to the same body; the black tween sits on the anchor.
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
		// Item and unlock buttons share their order: index 0 asks friends and unlocks bronze, 1 is
		// the gold key, 2 the searched items; the ask-friend label and key price label sit under
		// item buttons 0 and 1.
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
		// The gold-key confirmation sits inside the unlock panel with its own effect, price label,
		// buy button, loading object and cancel button.
		GameObject confirm = Child(panel, "GoldKeyConfirm", typeof(ShowSimpleUIEffect));
		unlock.m_confirmTween = confirm.GetComponent<ShowSimpleUIEffect>();
		unlock.m_goldKeyPrice = Add<UILabel>(confirm, "GoldKeyPrice");
		unlock.m_buyKeyBtn = Clickable(confirm, "BuyGoldKeyBtn", unlock.doBuyGoldKey);
		unlock.m_loadingBtn = Child(confirm, "BuyGoldKeyLoading");
		Clickable(confirm, "CancelBuyBtn", unlock.onCancelBuy);
		unlock.m_doorEffect = Child(unlock.gameObject, "DoorEffect");
		// A child of the unlock root with its own UIPanel and effect, three dot sprites and a
		// timer under SearchWait; the unlock panel reaches it through m_searchPanel.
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
		BuyConnect(Root("UIBuyConnect", typeof(UIBuyConnect)).GetComponent<UIBuyConnect>());

		// The panels of the map's buttons (their jobs are issue 7's): each wants its anchor, tweens and cell
		UISkill skill = Root("UISkill", typeof(UISkill)).GetComponent<UISkill>();
		// The anchor starts with no components; MapPanels adds its UIPanel and the rest of its
		// wiring.
		skill.m_anchor = Child(skill.gameObject, "SkillAnchor");
		skill.m_layout = Add<UIPanel>(skill.m_anchor, "SkillList");
		skill.m_bgBackTween = Add<TweenAlpha>(skill.gameObject, "m_bgBackTween");
		// The skill cell template sits under an inactive holder and links back to the panel; the
		// tutorial and its moon panel then point at each other.
		skill.m_cellPrefab = Template(skill.gameObject, "SkillCell", typeof(UISkillIconCell));
		skill.m_cellPrefab.GetComponent<UISkillIconCell>().m_skillPanel = skill;
		skill.m_cellPrefab.GetComponent<UISkillIconCell>().m_newTween = Add<TweenAlpha>(skill.m_cellPrefab, "m_newTween");
		skill.m_toturial = Add<SkillPanelTutorial>(skill.gameObject, "m_toturial");
		skill.m_toturial.m_moonPanel = Add<MoonTutorialPanel>(skill.m_toturial.gameObject, "m_moonPanel");
		skill.m_toturial.m_moonPanel.m_tutorial = skill.m_toturial;
		// Game calls this too, so both scenes get a store built the same way.
		StorePanel();
		UIAchivePanel achive = Root("UIAchivePanel", typeof(UIAchivePanel)).GetComponent<UIAchivePanel>();
		achive.m_anchor = Child(achive.gameObject, "AchiveAnchor");
		achive.m_dragPanel = Add<UIPanel>(achive.m_anchor, "AchiveList");
		achive.m_cellPrefab = Template(achive.gameObject, "AchiveCell", typeof(UIAchiveCell));
		UIAskFriends ask = Root("UIAskFriends", typeof(UIAskFriends)).GetComponent<UIAskFriends>();
		ask.m_anchor = Child(ask.gameObject, "AskFriendsAnchor");
		ask.m_collider = Add<BoxCollider>(ask.m_anchor, "m_collider");
		// Each root is named after its type and carries only that script; the helpers below find
		// several of them by that name.
		foreach (Type type in new[] { typeof(UIBuyItem), typeof(UIInventory), typeof(UIQuestPanel),
			typeof(UIInvitePopup), typeof(UIMailPanel), typeof(UIGift), typeof(UIProclamation), typeof(UIUnlockItem), typeof(UIPlayerLevelUp), typeof(UISkillConnect),
			typeof(UITip), typeof(UIPopup), typeof(UILoading) })
		{
			Root(type.Name, type);
		}
		// GameObject.Find returns only active objects, so this relies on the loop above having
		// just made UIQuestPanel as an active root.
		QuestPanel(GameObject.Find("UIQuestPanel").GetComponent<UIQuestPanel>());
		MapPanels();
		FriendPanels();
		// Run last, so every field wired above is kept and only fields still null get fresh
		// objects.
		FillAll();
	}

	// The friends' panels of the map: asking friends, the mailbox of their requests and the invite popup,
	// each with the cell it clones and its buttons wired as the inspector would
	static void FriendPanels()
	{
		// Each panel is looked up by the name the Map loop gave it, so this must run after that
		// loop.
		UIAskFriends ask = GameObject.Find("UIAskFriends").GetComponent<UIAskFriends>();
		ask.m_anchor.AddComponent<UIPanel>();
		ask.m_tween = ask.m_anchor.AddComponent<ShowSimpleUIEffect>();
		ask.m_grid = Add<UIGrid>(ask.m_anchor, "AskFriendsList");
		ask.m_listTrans = ask.m_grid.gameObject;
		// The check mark is a child of the select-all button, the object Clickable returns.
		ask.m_checkAll = Child(Clickable(ask.m_anchor, "AskSelectAllBtn", ask.onSelectAll), "AskAllChecked");
		ask.m_askBtn = Add<UIButton>(ask.m_anchor, "AskBtn");
		ask.m_closeBtn = Add<UIButton>(ask.m_anchor, "AskCloseBtn");
		// The friend cell template: background sprite and button on the cell itself, the name
		// label on a child.
		ask.m_prefab = Template(ask.gameObject, "FriendCell", typeof(UIFriendCell));
		UIFriendCell friend = ask.m_prefab.GetComponent<UIFriendCell>();
		friend.m_bg = ask.m_prefab.AddComponent<UISprite>();
		friend.m_button = ask.m_prefab.AddComponent<UIButton>();
		friend.m_name = Add<UILabel>(ask.m_prefab, "FriendName");

		UIMailPanel mail = GameObject.Find("UIMailPanel").GetComponent<UIMailPanel>();
		mail.m_tween = mail.gameObject.AddComponent<ShowSimpleUIEffect>();
		mail.m_loading = Child(mail.gameObject, "MailLoading");
		mail.m_list = Child(mail.gameObject, "MailList", typeof(UIPanel));
		// The list starts inactive, and the grid, check mark and buttons built under it are
		// inactive in the hierarchy too, so name lookups do not reach them until it is shown.
		mail.m_list.SetActive(false);
		mail.m_grid = Add<UIGrid>(mail.m_list, "MailGrid");
		mail.m_checkAll = Child(Clickable(mail.m_list, "MailSelectAllBtn", mail.onSelectAll), "MailAllChecked");
		Clickable(mail.m_list, "MailAcceptBtn", mail.onRequest);
		mail.m_close = Add<UIButton>(mail.m_list, "MailCloseBtn");
		mail.m_prefab = Template(mail.gameObject, "MailCell", typeof(UIMailCell));
		UIMailCell cell = mail.m_prefab.GetComponent<UIMailCell>();
		cell.m_bg = mail.m_prefab.AddComponent<UISprite>();
		// The cell's own button runs onSelect, and m_panel links the template back to the mail
		// panel.
		EventDelegate.Set(mail.m_prefab.AddComponent<UIButton>().onClick, cell.onSelect);
		cell.m_panel = mail;
		cell.m_name = Add<UILabel>(mail.m_prefab, "MailName");
		cell.m_des = Add<UILabel>(mail.m_prefab, "MailText");
		cell.m_btn = Add<UISprite>(mail.m_prefab, "MailIcon");

		UIInvitePopup invite = GameObject.Find("UIInvitePopup").GetComponent<UIInvitePopup>();
		// The invite panel and its effect share one child; its two buttons run onOk and onClose.
		invite.m_tween = Child(invite.gameObject, "InvitePanel", typeof(UIPanel), typeof(ShowSimpleUIEffect)).GetComponent<ShowSimpleUIEffect>();
		Clickable(invite.m_tween.gameObject, "InviteBtn", invite.onOk);
		Clickable(invite.m_tween.gameObject, "InviteCloseBtn", invite.onClose);
	}

	// The wiring the store, item, skill, VIP and achievement panels need: their panels, the cells they clone,
	// the tween arrays the code plays and the receipt check (off)
	static void MapPanels()
	{
		Root("PayVerification", typeof(PayVerification)).GetComponent<PayVerification>().enabled = false;

		// The popup root came from the Map loop with no children, so it gets the same layout as
		// the login scene's popup.
		UIPopup popup = GameObject.Find("UIPopup").GetComponent<UIPopup>();
		popup.m_anchor = Child(popup.gameObject, "PopupPanel", typeof(UIPanel));
		popup.m_tween = Board(popup.m_anchor, "PopupBoard");
		popup.m_text = Add<UILabel>(popup.m_tween.gameObject, "PopupText");
		popup.m_okBtn = Clickable(popup.m_tween.gameObject, "PopupOK", popup.onOk);
		popup.m_yesBtn = Clickable(popup.m_tween.gameObject, "PopupYes", popup.onOk);
		popup.m_cancelBtn = Clickable(popup.m_tween.gameObject, "PopupNo", popup.onCancel);

		// The skill and ward panel: its radial background, three slots, the list and the chosen skill's card
		UISkill skill = GameObject.Find("UISkill").GetComponent<UISkill>();
		skill.m_anchor.AddComponent<UIPanel>();
		skill.m_bg = Child(skill.m_anchor, "SkillBg");
		skill.m_bgTexture = Add<UITexture>(skill.m_bg, "SkillBgTexture");
		skill.m_bgMaterial = new Material((Shader)null);
		skill.m_bgTween = Add<TweenScale>(skill.m_bg, "m_bgTween");
		skill.m_bgAlpha = Add<TweenAlpha>(skill.m_bg, "m_bgAlpha");
		// GameObject.Find picks up the map's UI camera root named Camera; the 3D camera is named
		// Camera3D and is not matched.
		skill.m_camera = GameObject.Find("Camera").GetComponent<Camera>();
		// Inspector.Fill fills only single Unity-object fields, so these arrays would stay null;
		// they are given empty arrays instead.
		skill.m_showTweens = new UITweener[0];
		skill.m_skillCellTweens = new TweenPosition[0];
		skill.m_tipTweens = new UITweener[0];
		// One value per slot, in slot order; the three slot arrays below are sized to match.
		skill.m_slotLevel = new[] { 0, 2, 4 };
		EventDelegate.Callback[] slotClicks = { skill.onClickSlot1, skill.onClickSlot2, skill.onClickSlot3 };
		skill.m_currentSkillIcons = new UIButton[3];
		skill.m_currentSkillDesIcons = new UISprite[3];
		skill.m_currentSkillDes = new UILabel[3];
		skill.m_currentSkillLevels = new UILabel[3];
		skill.m_desUnlockAnchor = new GameObject[3];
		skill.m_skillEffects = new GameObject[3];
		skill.m_currentSkillAnchor = new GameObject[3];
		// Slot i is named SkillSlot(i+1) and runs slotClicks[i], so i = 0 builds SkillSlot1
		// running onClickSlot1; its icon, label, level, lock and effect children carry the same
		// number.
		for (int i = 0; i < 3; i++)
		{
			GameObject slot = Clickable(skill.m_anchor, "SkillSlot" + (i + 1), slotClicks[i]);
			skill.m_currentSkillIcons[i] = slot.GetComponent<UIButton>();
			skill.m_currentSkillAnchor[i] = slot;
			skill.m_currentSkillDesIcons[i] = Add<UISprite>(slot, "SlotIcon" + (i + 1));
			skill.m_currentSkillDes[i] = Add<UILabel>(slot, "SlotSkill" + (i + 1));
			skill.m_currentSkillLevels[i] = Add<UILabel>(slot, "SlotLevel" + (i + 1));
			skill.m_desUnlockAnchor[i] = Child(slot, "SlotLocked" + (i + 1));
			skill.m_skillEffects[i] = Child(slot, "SlotEffect" + (i + 1));
		}
		skill.m_moonPrice = Add<UILabel>(skill.m_anchor, "WardPrice");
		skill.m_moonCount = Add<UILabel>(skill.m_anchor, "SkillMoonNum");
		skill.m_nextTime = Add<UILabel>(skill.m_anchor, "WardNextTime");
		skill.m_currentTime = Add<UILabel>(skill.m_anchor, "WardTime");
		skill.m_playerLevelText = Add<UILabel>(skill.m_anchor, "WardLevel");
		skill.m_upgradeBtn = Clickable(skill.m_anchor, "WardUpgradeBtn", skill.onUpgrade).GetComponent<UIButton>();
		Clickable(skill.m_anchor, "SkillCloseBtn", skill.hide);
		skill.m_flyIcon = Fly(skill.m_anchor, "SkillFly");
		skill.m_flySprite = skill.m_flyIcon.GetComponent<UISprite>();
		skill.m_skillListAnchor = Child(skill.m_anchor, "SkillListAnchor");
		skill.m_listGrid = Add<UIGrid>(skill.m_skillListAnchor, "SkillGrid");
		// The template's button runs the cell's own onClick.
		EventDelegate.Set(skill.m_cellPrefab.AddComponent<UIButton>().onClick, skill.m_cellPrefab.GetComponent<UISkillIconCell>().onClick);
		skill.m_skillDesAnchor = Child(skill.m_anchor, "SkillCard", typeof(UIPanel));
		// The chosen skill's card: its equip button runs onUnloadClicked and its upgrade button
		// onStrengthenClicked, each with a text label as a child.
		UISkillCell card = Add<UISkillCell>(skill.m_skillDesAnchor, "SkillCardCell");
		skill.m_skillCell = card;
		card.m_skillname = Add<UILabel>(card.gameObject, "SkillName");
		card.m_skillLevel = Add<UILabel>(card.gameObject, "SkillLevel");
		card.m_needMoonScrap = Add<UILabel>(card.gameObject, "SkillPrice");
		card.m_EquipBtn = Clickable(card.gameObject, "SkillEquipBtn", card.onUnloadClicked).GetComponent<UIButton>();
		card.m_Equip = Add<UILabel>(card.m_EquipBtn.gameObject, "SkillEquipText");
		card.m_StrengthenBtn = Clickable(card.gameObject, "SkillUpgradeBtn", card.onStrengthenClicked).GetComponent<UIButton>();
		card.m_Strengthen = Add<UILabel>(card.m_StrengthenBtn.gameObject, "SkillUpgradeText");
		// Assigns the same array as the panel's slot anchors, so it holds the three SkillSlot
		// objects.
		card.flyTarget = skill.m_currentSkillAnchor;
		Clickable(skill.m_skillDesAnchor, "SkillCardCloseBtn", skill.hideCell);
		skill.m_toturial.m_maskSprites = new UISprite[0];
		// Switched off before the lines below fill it in; FillAll still reaches its scripts
		// because Inspector.Fill asks for inactive children too.
		skill.m_toturial.gameObject.SetActive(false);
		// The VIP strip of the skill panel (shown when the SMS channel sells)
		skill.m_vipRoot = Child(skill.m_anchor, "SkillVip").transform;
		skill.m_vipTitle = Add<UILabel>(skill.m_vipRoot.gameObject, "SkillVipTitle");
		skill.m_vipDesc = Add<UILabel>(skill.m_vipRoot.gameObject, "SkillVipDes");
		skill.m_vipPrice = Add<UILabel>(skill.m_vipRoot.gameObject, "SkillVipPrice");
		// Both the buy button and the VIP button run OnClickVipBtn.
		skill.m_vipBuyBtn = Clickable(skill.m_vipRoot.gameObject, "SkillVipBuyBtn", skill.OnClickVipBtn).GetComponent<UIButton>();
		skill.m_vipBtn = Clickable(skill.m_vipRoot.gameObject, "SkillVipBtn", skill.OnClickVipBtn).GetComponent<UIButton>();

		// The panel's first-open tutorial: the ward's gift of moon scraps and its free upgrade, then the first skill
		SkillPanelTutorial tutorial = skill.m_toturial;
		tutorial.gameObject.AddComponent<UIPanel>();
		tutorial.m_wardMoon = 50;
		tutorial.m_moonTween = Add<TweenAlpha>(tutorial.gameObject, "m_moonTween");
		tutorial.m_wardAnchor = Child(tutorial.gameObject, "TutorialWard");
		// Several tutorial anchor fields hold the button object Clickable returns, so each of
		// those anchors and its button are one object.
		tutorial.m_beforeMoonAnchor = Clickable(tutorial.m_wardAnchor, "TutorialGetItBtn", tutorial.onClickGetIt);
		tutorial.m_afterMoonAnchor = Child(tutorial.m_wardAnchor, "TutorialAfterMoon");
		tutorial.m_upgradeAnchor = Clickable(tutorial.m_afterMoonAnchor, "TutorialWardUpgradeBtn", tutorial.onClickUpgradeWard);
		tutorial.m_upgradeWardTip = Clickable(tutorial.gameObject, "TutorialWardTipBtn", tutorial.onClickUpgradeWardTip);
		tutorial.m_skillAnchor = Child(tutorial.gameObject, "TutorialSkill");
		tutorial.m_cellBtn = Clickable(tutorial.m_skillAnchor, "TutorialCellBtn", tutorial.onClickCell);
		tutorial.m_upgradeBtn = Clickable(tutorial.m_skillAnchor, "TutorialUpgradeBtn", tutorial.onClickUpgrade);
		tutorial.m_equipBtn = Clickable(tutorial.m_skillAnchor, "TutorialEquipBtn", tutorial.onClickEquip);
		tutorial.m_closeCellAnchor = Clickable(tutorial.m_skillAnchor, "TutorialCloseCellBtn", tutorial.onClickCloseCell);
		tutorial.m_quitAnchor = Clickable(tutorial.m_skillAnchor, "TutorialQuitBtn", tutorial.onClickQuit);
		// The moon panel sits under the tutorial and is switched off too; its buy button runs
		// onClick and its fly icon comes from Fly.
		MoonTutorialPanel moon = tutorial.m_moonPanel;
		moon.m_moonAnchor = Child(moon.gameObject, "TutorialMoon");
		moon.m_moonNumber = Add<UILabel>(moon.m_moonAnchor, "TutorialMoonNum");
		moon.m_des = Add<UILabel>(moon.m_moonAnchor, "TutorialMoonText");
		moon.buyBtn = Clickable(moon.m_moonAnchor, "TutorialMoonBtn", moon.onClick).GetComponent<UIButton>();
		moon.m_fly = Fly(moon.gameObject, "TutorialMoonFly");
		moon.m_tweens = new UITweener[0];
		moon.gameObject.SetActive(false);
		skill.m_upgradeEffect = Child(skill.m_anchor, "WardUpgradeEffect");
		card.m_SkillLevelUpPartical = Child(card.gameObject, "SkillUpgradeEffect");


		// The achievements: a list of cells, each with its progress, reward and claim button
		UIAchivePanel achive = GameObject.Find("UIAchivePanel").GetComponent<UIAchivePanel>();
		// The anchor and list panel came from Map; the fly icon's tween and sprite are read back
		// from the components Fly put on it.
		achive.m_tween = achive.m_anchor.AddComponent<ShowSimpleUIEffect>();
		achive.m_grid = Add<UIGrid>(achive.m_dragPanel.gameObject, "AchiveGrid");
		achive.m_list = achive.m_grid.gameObject;
		achive.m_moonNum = Add<UILabel>(achive.m_anchor, "AchiveMoonNum");
		achive.m_flyGold = Fly(achive.m_anchor, "AchiveFly");
		achive.m_flyTween = achive.m_flyGold.GetComponent<TweenPosition>();
		achive.m_flyTexture = achive.m_flyGold.GetComponent<UISprite>();
		Clickable(achive.m_anchor, "AchiveCloseBtn", achive.hide);
		// Each achievement cell gets title, progress and reward labels and a claim button running
		// the cell's onClick.
		UIAchiveCell achiveCell = achive.m_cellPrefab.GetComponent<UIAchiveCell>();
		achiveCell.m_title = Add<UILabel>(achive.m_cellPrefab, "AchiveTitle");
		achiveCell.m_progress = Add<UILabel>(achive.m_cellPrefab, "AchiveProgress");
		achiveCell.m_rewardNum = Add<UILabel>(achive.m_cellPrefab, "AchiveReward");
		achiveCell.m_btn = Clickable(achive.m_cellPrefab, "AchiveClaimBtn", achiveCell.onClick).GetComponent<UIButton>();

		// The SMS gift pack of three items, with its claim button
		UIGift gift = GameObject.Find("UIGift").GetComponent<UIGift>();
		gift.m_anchor = Child(gift.gameObject, "GiftAnchor", typeof(UIPanel), typeof(ShowSimpleUIEffect));
		gift.m_tween = gift.m_anchor.GetComponent<ShowSimpleUIEffect>();
		gift.m_iconTweens = new UITweener[0];
		gift.m_flys = new FlyIcon[0];
		// m_buttons holds the single claim button; the icon tween and fly arrays stay empty.
		gift.m_buttons = new[] { Clickable(gift.m_anchor, "GiftClaimBtn", gift.onClaim).GetComponent<UIButton>() };
		Clickable(gift.m_anchor, "GiftCloseBtn", gift.hide);

		UnlockItem(GameObject.Find("UIUnlockItem").GetComponent<UIUnlockItem>());

		UIBuyItem buy = GameObject.Find("UIBuyItem").GetComponent<UIBuyItem>();
		BuyItem(buy);
		// A second UIBuyItem root flagged m_isBuyMoon; BuyItem names each anchor from its root,
		// giving UIBuyItemAnchor and UIBuyMoonAnchor, while buttons inside both share names such
		// as BuyBtn.
		UIBuyItem buyMoon = Root("UIBuyMoon", typeof(UIBuyItem)).GetComponent<UIBuyItem>();
		buyMoon.m_isBuyMoon = true;
		BuyItem(buyMoon);

		UIInventory inventory = GameObject.Find("UIInventory").GetComponent<UIInventory>();
		inventory.m_hideObj = Child(inventory.gameObject, "InventoryAnchor", typeof(UIPanel), typeof(ShowSimpleUIEffect));
		inventory.m_tween = inventory.m_hideObj.GetComponent<ShowSimpleUIEffect>();
		inventory.m_grid = Add<UIGrid>(inventory.m_hideObj, "InventoryList");
		inventory.m_MoonScrapNum = Add<UILabel>(inventory.m_hideObj, "InventoryMoonNum");
		// The nine use-item ids of DataManager plus two moon-scrap ids; both templates below carry
		// UIItemCell and get the same labels and button.
		inventory.m_showItems = new[] { "PlusStep_7", "AddEatColor", "PlusTime", "ExtraScore", "Resort", "Hammer", "ChocoStoper", "TimeStoper", "HammerBig", "MoonScrap_100", "MoonScrap_1000" };
		Clickable(inventory.m_hideObj, "InventoryCloseBtn", inventory.onClose);
		inventory.m_prefab = Template(inventory.gameObject, "ItemCell", typeof(UIItemCell));
		// Each Template call makes its own inactive Prefabs holder, so the inventory ends up with
		// two holders of that name.
		inventory.m_prefabMoonScrap = Template(inventory.gameObject, "MoonScrapCell", typeof(UIItemCell));
		ItemCell(inventory.m_prefab);
		ItemCell(inventory.m_prefabMoonScrap);
	}

	// The store of the map and the game: its two pages of packs, each a list of the cell it clones
	static void StorePanel()
	{
		// Each call, from Map or Game, makes a new store root.
		UIStorePanel store = Root("UIStorePanel", typeof(UIStorePanel)).GetComponent<UIStorePanel>();
		store.m_anchor = Child(store.gameObject, "StoreAnchor", typeof(UIPanel));
		Child(store.m_anchor, "okBtn");
		store.m_prefab = Template(store.gameObject, "StoreCell", typeof(UIStoreCell));
		store.m_tween = store.m_anchor.AddComponent<ShowSimpleUIEffect>();
		store.m_grid = Add<UIGrid>(store.m_anchor, "StoreList");
		store.m_smsGrid = Add<UIGrid>(store.m_anchor, "StoreSmsList");
		// Index 0 is the normal pack list and 1 the SMS list, in the same order as the two toggle
		// buttons and their page objects.
		store.m_listAnchors = new[] { store.m_grid.gameObject, store.m_smsGrid.gameObject };
		store.m_toggleBtns = new[] { Clickable(store.m_anchor, "StorePageBtn", store.onClickPage).GetComponent<UIButton>(), Clickable(store.m_anchor, "StoreSmsBtn", store.onClickSms).GetComponent<UIButton>() };
		store.m_pageBtns = new[] { store.m_toggleBtns[0].gameObject, store.m_toggleBtns[1].gameObject };
		store.m_skillTweens = new UITweener[0];
		Clickable(store.m_anchor, "StoreCloseBtn", store.onClose);
		StoreCell(store.m_prefab);
	}

	// The character who gives an item at its stage, with the button that takes it
	static void UnlockItem(UIUnlockItem unlockItem)
	{
		// Used by MapPanels and Game: the anchor holds the panel and its effect, with a second
		// effect for the bottom part, three labels, a fly icon and an OK button.
		unlockItem.m_anchor = Child(unlockItem.gameObject, "UnlockItemAnchor", typeof(UIPanel), typeof(ShowSimpleUIEffect));
		unlockItem.m_tween = unlockItem.m_anchor.GetComponent<ShowSimpleUIEffect>();
		unlockItem.m_bottomTween = Add<ShowSimpleUIEffect>(unlockItem.m_anchor, "UnlockItemBottom");
		unlockItem.m_name = Add<UILabel>(unlockItem.m_anchor, "UnlockItemName");
		unlockItem.m_giveTip = Add<UILabel>(unlockItem.m_anchor, "UnlockItemTip");
		unlockItem.m_text = Add<UILabel>(unlockItem.m_anchor, "UnlockItemText");
		unlockItem.m_fly = Fly(unlockItem.gameObject, "UnlockItemFly");
		unlockItem.m_flySprite = unlockItem.m_fly.GetComponent<UISprite>();
		Clickable(unlockItem.m_anchor, "UnlockItemOkBtn", unlockItem.onClick);
	}

	// The quests of a stage with their rewards, opened from its info
	static void QuestPanel(UIQuestPanel quest)
	{
		// The panel starts inactive; its three rows are numbered from 0, so row i gets QuestIcon
		// i, with each gold label under its QuestOpen object and each progress label under its
		// QuestProgress object.
		quest.m_panelAnchor = Child(quest.gameObject, "QuestAnchor", typeof(UIPanel));
		quest.m_tween = quest.m_panelAnchor.AddComponent<ShowSimpleUIEffect>();
		quest.m_panelAnchor.SetActive(false);
		quest.m_detialIcons = new UISprite[3];
		quest.m_detialDes = new UILabel[3];
		quest.m_finishAnchor = new GameObject[3];
		quest.m_rewardAnchor = new GameObject[3];
		quest.m_rewards = new UILabel[3];
		quest.m_progressAnchor = new GameObject[3];
		quest.m_progressLabel = new UILabel[3];
		for (int i = 0; i < 3; i++)
		{
			quest.m_detialIcons[i] = Add<UISprite>(quest.m_panelAnchor, "QuestIcon" + i);
			quest.m_detialDes[i] = Add<UILabel>(quest.m_panelAnchor, "QuestDes" + i);
			quest.m_finishAnchor[i] = Child(quest.m_panelAnchor, "QuestFinished" + i);
			quest.m_rewardAnchor[i] = Child(quest.m_panelAnchor, "QuestOpen" + i);
			quest.m_rewards[i] = Add<UILabel>(quest.m_rewardAnchor[i], "QuestGold" + i);
			quest.m_progressAnchor[i] = Child(quest.m_panelAnchor, "QuestProgress" + i);
			quest.m_progressLabel[i] = Add<UILabel>(quest.m_progressAnchor[i], "QuestProgressNum" + i);
		}
		Clickable(quest.m_panelAnchor, "QuestCloseBtn", quest.hide);
	}

	// An icon that flies to its target with its position tween
	static FlyIcon Fly(GameObject parent, string name)
	{
		// Components are added as sprite, tween, FlyIcon; the icon's tween list holds only its own
		// position tween and its fly time is 1.
		FlyIcon fly = Child(parent, name, typeof(UISprite), typeof(TweenPosition), typeof(FlyIcon)).GetComponent<FlyIcon>();
		fly.m_tweens = new UITweener[] { fly.GetComponent<TweenPosition>() };
		fly.m_flyTime = 1;
		return fly;
	}

	static ZalsarixConfig Sms(string productId, string goodId, string price)
	{
		// A new config per call with no checks, so an empty product id is stored as given.
		ZalsarixConfig config = new ZalsarixConfig();
		config.m_productId = productId;
		config.m_goodId = goodId;
		config.m_price = "￥" + price;
		return config;
	}

	// A cell of a list: its labels by name, and a button that runs its handler in each clone
	static void StoreCell(GameObject cell)
	{
		// Works on the store template: its three labels are children and its button is on the cell
		// itself.
		UIStoreCell store = cell.GetComponent<UIStoreCell>();
		store.m_name = Add<UILabel>(cell, "StoreName");
		store.m_price = Add<UILabel>(cell, "StorePrice");
		store.m_moonNum = Add<UILabel>(cell, "StoreMoon");
		EventDelegate.Set(cell.AddComponent<UIButton>().onClick, store.onClick);
	}

	static void ItemCell(GameObject cell)
	{
		UIItemCell item = cell.GetComponent<UIItemCell>();
		item.m_name = Add<UILabel>(cell, "ItemName");
		item.m_price = Add<UILabel>(cell, "ItemPrice");
		// The count is a UINumWithBg child with its own text label and a sprite background child.
		item.m_number = Add<UINumWithBg>(cell, "ItemNum");
		item.m_number.m_num = Add<UILabel>(item.m_number.gameObject, "ItemNumText");
		item.m_number.m_shortBg = Child(item.m_number.gameObject, "ItemNumBg", typeof(UISprite));
		EventDelegate.Set(cell.AddComponent<UIButton>().onClick, item.onClick);
	}

	static void BuyItem(UIBuyItem buy)
	{
		// The anchor's name comes from the root's, so UIBuyItem's is UIBuyItemAnchor; the buy
		// button is also kept in m_buyBtn.
		buy.m_anchor = Child(buy.gameObject, buy.name + "Anchor", typeof(UIPanel), typeof(ShowSimpleUIEffect));
		buy.m_tween = buy.m_anchor.GetComponent<ShowSimpleUIEffect>();
		buy.m_name = Add<UILabel>(buy.m_anchor, "BuyName");
		buy.m_num = Add<UILabel>(buy.m_anchor, "BuyNum");
		buy.m_price = Add<UILabel>(buy.m_anchor, "BuyPrice");
		buy.m_coinNum = Add<UILabel>(buy.m_anchor, "BuyCoinNum");
		buy.m_playlist = new ShowSimpleUIEffect[0];
		buy.m_flyIcon = Fly(buy.m_anchor, "BuyFly");
		Clickable(buy.m_anchor, "BuyAddBtn", buy.onClickAdd);
		Clickable(buy.m_anchor, "BuySubBtn", buy.onClickSub);
		buy.m_buyBtn = Clickable(buy.m_anchor, "BuyBtn", buy.onClickBuy);
		Clickable(buy.m_anchor, "BuyCloseBtn", buy.onClose);
	}

	/// <summary>
	/// A named child carrying only T, returned as that component for fields typed as the component
	/// rather than the object.
	/// </summary>
	static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name, typeof(T)).GetComponent<T>();
	}

	// A cell the panel clones, kept under an inactive holder as a prefab would be
	static GameObject Template(GameObject panel, string name, Type type)
	{
		// Each call adds a fresh Prefabs holder and deactivates it before the cell goes under it,
		// so the template is inactive in the hierarchy from the start and name lookups do not see
		// it.
		GameObject holder = Child(panel, "Prefabs");
		holder.SetActive(false);
		return Child(holder, name, type);
	}

	static void Game()
	{
		// The game scene: a UI camera, the board camera, one root per script type, then cameras
		// assigned to the scripts that take them, then the shared panel helpers.
		Camera ui = Root("CameraUI", typeof(Camera), typeof(UICamera)).GetComponent<Camera>();
		// The board camera: orthographic, 10 units high, the board centred on the origin
		Camera board = Root("Camera", typeof(Camera)).GetComponent<Camera>();
		board.transform.position = new Vector3(0, 0, -10);
		board.orthographicSize = 5;
		Root("FlyEffect", typeof(UISprite), typeof(TweenPosition));
		foreach (Type type in new[] { typeof(GameQuestHandler), typeof(GameBgController), typeof(SpecialBlockGeneratingEffect), typeof(MoonScrapCopy), typeof(SetGameEndData),
			typeof(GameRay), typeof(UIQuestPanel), typeof(UIBuyItem), typeof(UIBuyConnect), typeof(UIUnlockItem), typeof(UIPlayerLevelUp), typeof(UIGift), typeof(UITip), typeof(UIPopup), typeof(UILoading) })
		{
			Root(type.Name, type);
		}
		// FindObjectOfType finds the instance the loop above made; GameRay tests rays against the
		// UI camera only, while the other two get the board camera as m_camrea plus the UI camera.
		UnityEngine.Object.FindObjectOfType<GameRay>().m_rayTestCamera = new[] { ui };
		UnityEngine.Object.FindObjectOfType<SpecialBlockGeneratingEffect>().m_camrea = board;
		UnityEngine.Object.FindObjectOfType<SpecialBlockGeneratingEffect>().m_uiCamera = ui;
		UnityEngine.Object.FindObjectOfType<MoonScrapCopy>().m_camrea = board;
		UnityEngine.Object.FindObjectOfType<MoonScrapCopy>().m_uiCamera = ui;
		BuyItem(UnityEngine.Object.FindObjectOfType<UIBuyItem>());
		BuyConnect(UnityEngine.Object.FindObjectOfType<UIBuyConnect>());
		UnlockItem(UnityEngine.Object.FindObjectOfType<UIUnlockItem>());
		// The game scene reuses the map's helpers, so its buy, purchase, item and store panels get
		// the same names and layout as the map's.
		StorePanel();
		FillAll();
	}

	// The template stage button: its number and the two map points
	static void StageButton(GameObject parent, string name, Type number)
	{
		// The number type differs by caller: StageNumber3D for stage 1, MeshAtlas for the story
		// stage.
		GameObject button = Child(parent, name);
		Child(button, "Number", number);
		Child(button, "Point", typeof(MeshAtlas));
		Child(button, "labelBg", typeof(MeshAtlas));
	}

	// The purchase through the server: waits for the answer, or shows the failure with its button
	static void BuyConnect(UIBuyConnect connect)
	{
		// Waiting and finish parts share one anchor; the OK button is inside the finish object, so
		// it is hidden whenever that object is.
		connect.m_anchor = Child(connect.gameObject, "BuyConnectAnchor", typeof(UIPanel), typeof(ShowSimpleUIEffect));
		connect.m_tween = connect.m_anchor.GetComponent<ShowSimpleUIEffect>();
		connect.m_icon = Add<UISprite>(connect.m_anchor, "BuyConnectIcon");
		connect.m_slash = Child(connect.m_icon.gameObject, "BuyConnectSlash");
		connect.m_text = Add<UILabel>(connect.m_anchor, "BuyConnectText");
		connect.m_loading = Child(connect.m_anchor, "BuyConnectLoading");
		connect.m_finish = Child(connect.m_anchor, "BuyConnectFinish");
		Clickable(connect.m_finish, "BuyConnectOkBtn", connect.onClick);
	}

	static GameObject Root(string name, params Type[] components)
	{
		// Records every new object, child or not, so FillAll can later pick the parentless ones;
		// components are added in the order passed.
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
		// Goes through Root, so the child is recorded too; it is parented only after its
		// components are added.
		GameObject go = Root(name, components);
		go.transform.parent = parent.transform;
		return go;
	}

	// Wires the roots this scene made, before their Awake runs
	static void FillAll()
	{
		foreach (GameObject root in s_roots)
		{
			// Children are skipped because Inspector.Fill on their root already walks all of them,
			// inactive ones included.
			if (root.transform.parent == null)
			{
				Inspector.Fill(root);
			}
		}
		// Clearing keeps a later scene from filling this scene's roots again.
		s_roots.Clear();
	}
}
