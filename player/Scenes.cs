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
	}

	static void Login()
	{
		Root("LoginInit", typeof(LoginInit));
		Root("UILoading", typeof(UILoading));
		Root("UICheckTime", typeof(UICheckTime));
		Root("UIChangeDevice", typeof(UIChangeDevice));
		Root("FacebookPanel", typeof(FacebookPanel));
		Root("UITip", typeof(UITip));
		Root("UIPopup", typeof(UIPopup));
		Root("LoadingPanel");
		FillAll();
	}

	static void Loading()
	{
		Root("LoadingState", typeof(LoadingState));
		Root("UILoading", typeof(UILoading)).GetComponent<UILoading>().m_isLoadingScene = true;
		Root("LoadingAnim", typeof(LoadingAnim)).GetComponent<LoadingAnim>().m_time = 0.1f;
		FillAll();
	}

	static void Map()
	{
		Root("MainSceneState", typeof(MainSceneState));
		Root("Camera", typeof(Camera), typeof(UICamera));
		GameObject map = Root("Map3D");
		GameObject target = Child(map, "CameraTarget");
		Child(target, "Camera3D", typeof(Camera), typeof(TweenPosition));
		Root("camera3DAnchor", typeof(CameraAttach)).GetComponent<CameraAttach>().m_attach = target.transform;
		Child(map, "mission01_windmill2", typeof(Animator));
		Child(map, "mission01_windmill1", typeof(BoxCollider));
		GameObject stages = Child(map, "StageObjs");
		for (int i = 1; i <= GlobalVars.TotalStageCount; i++)
		{
			GameObject stage = Child(stages, "Stage" + i, typeof(BoxCollider), typeof(FlipMap));
			stage.transform.localPosition = new Vector3(0, 0, i * 100);
			Child(stage, "Anim", typeof(StageAnim));
			for (int s = 1; s <= 3; s++)
			{
				Child(stage, "Star" + s);
			}
			if (i == 1)
			{
				StageButton(stage, "StageObj", typeof(StageNumber3D));
			}
		}
		StageButton(map, "StoryStageObj", typeof(MeshAtlas));
		GameObject head = Child(map, "HeadObj", typeof(FlipMap));
		Child(head, "Point");
		GameObject help = Child(map, "LevelHelpEffect", typeof(ParticleSystem));
		Child(help, "LevelHelpEffect02", typeof(ParticleSystem));
		Child(help, "REF_064", typeof(Animator));
		Root("MapController", typeof(MapController));
		foreach (Type type in new[] { typeof(SceneSetting), typeof(UIMapAnim), typeof(UIMask), typeof(UIMaxHeartPop), typeof(UIUnlockStage), typeof(UISkill),
			typeof(UIStorePanel), typeof(UIAchivePanel), typeof(UIBuyItem), typeof(UIInventory), typeof(UIAskFriends), typeof(UIBuyConnect), typeof(UIQuestPanel),
			typeof(UIInvitePopup), typeof(UIMailPanel), typeof(UIGift), typeof(UIProclamation), typeof(UIUnlockItem), typeof(UIPlayerLevelUp), typeof(UISkillConnect),
			typeof(UITip), typeof(UIPopup), typeof(UILoading) })
		{
			Root(type.Name, type);
		}
		FillAll();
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
