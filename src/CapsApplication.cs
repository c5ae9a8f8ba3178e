/*
 * The application object that CapsAppLaugher makes in Start and drives every frame. Init brings up
 * the services nothing else creates; Update runs the delayed calls, the stage being played and the
 * purchase results; onChangeScene starts the stage when the game scene comes in. A purchase is
 * granted only once its payment path reports success: Unibill purchases through the server receipt
 * check, the others (SMS, channel, verified orders) through addMoney.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class CapsApplication
{
    public static CapsApplication Singleton
    {
        get;
        private set;
    }

    public MonoBehaviour mCoroutineStarter;
    /// <summary>
    /// The store item whose purchase result is awaited.
    /// </summary>
    public PurchasableItem m_purchasingItem;
    private string m_purchaseReceipt;
    /// <summary>
    /// Scale of the 3D map against the particle effects put on it.
    /// </summary>
    public float Factor3D = 1f;

    /// <summary>
    /// When the last session was played (server time); MinValue before the first.
    /// </summary>
    private static DateTime m_lastPlay = DateTime.MinValue;

    public CapsApplication()
    {
        Singleton = this;
    }

    /// <summary>
    /// True while a popup dims the game area; the map takes no touches then.
    /// </summary>
    public bool Blured
    {
        get;
        private set;
    }

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        return mCoroutineStarter.StartCoroutine(routine);
    }

    public void Init()
    {
        CapsAppLaugher laugher = CapsAppLaugher.Instance;

        ResourceManager.LoadIndex();
        SelectLanguage(laugher.CurLanguage.ToString());

        new TextTable();
        new PlayerLvlDataManager();
        new SkillManager();
        SkillManager.Singleton.loadFromSave();
        SkillManager.Singleton.LoadSkillStep();
        GlobalVars.Init();
        CapsConfig.Instance.GetHeartInterval = SkillManager.m_wardConfigs[GlobalVars.m_Player.m_curLevel].m_time;
        new VIP();

        new SocialManager();
        SocialManager.Instance.LoadLatestConnectPlatform();
        new LoginManager(laugher.m_runner);
        new CloudStore();
        CloudStore.Instance.Init(laugher.m_kiiInit.AppID, laugher.m_kiiInit.AppKey, laugher.m_kiiInit.Site);
        new NotificationManager();

        if (PlayerPrefs.HasKey("LastPlay"))
        {
            m_lastPlay = LoginManager.timeStampToDate(long.Parse(PlayerPrefs.GetString("LastPlay")));
        }
        UpdateDaysSinceLastPlay();
        SaveLastPlay();
        PlayerModel.mInstance.Init();

        Unibiller.onPurchaseCompleteEvent += onPurchaseComplete;
        Unibiller.onPurchaseFailed += onPurchaseFailed;
        Unibiller.onPurchaseCancelled += onPurchaseCancelled;
        Unibiller.Initialise();
    }

    /// <summary>
    /// Makes the table of language (downloaded copy first, else Resources/language) the current
    /// one; without either the built-in table stays.
    /// </summary>
    private void SelectLanguage(string language)
    {
        byte[] data = null;
        string path = Path.Combine(Application.persistentDataPath, language);
        if (File.Exists(path))
        {
            data = File.ReadAllBytes(path);
        }
        else
        {
            TextAsset asset = Resources.Load(language) as TextAsset;
            if (asset != null)
            {
                data = asset.bytes;
            }
        }
        if (data != null)
        {
            Localization.Set(language, new ByteReader(data).ReadDictionary());
        }
    }

    /// <summary>
    /// Days since the last session (GlobalVars.DaysSinceLastPlay), on server time once it is known.
    /// </summary>
    public static void UpdateDaysSinceLastPlay()
    {
        if (m_lastPlay != DateTime.MinValue)
        {
            GlobalVars.DaysSinceLastPlay = (float)(LoginManager.Instance.ServerTime - m_lastPlay).TotalDays;
        }
    }

    private static void SaveLastPlay()
    {
        PlayerPrefs.SetString("LastPlay", LoginManager.dateToTimeStamp(LoginManager.Instance.ServerTime).ToString());
    }

    public void Update()
    {
        Timer.Update();
        if (GameLogic.Singleton != null)
        {
            GameLogic.Singleton.Update();
        }

        if (GlobalVars.PurchaseFailed || GlobalVars.PurchaseCancel)
        {
            bool failed = GlobalVars.PurchaseFailed;
            GlobalVars.PurchaseSuc = false;
            GlobalVars.PurchaseFailed = false;
            GlobalVars.PurchaseCancel = false;
            m_purchasingItem = null;
            m_purchaseReceipt = null;
            HideBuying();
            if (failed)
            {
                ShowMessage("PurchaseFailed");
            }
            UIWindow.WindowEffectFinished onCancel = GlobalVars.OnCancelFunc;
            GlobalVars.OnCancelFunc = null;
            GlobalVars.OnPurchaseFunc = null;
            if (onCancel != null)
            {
                onCancel();
            }
        }
        else if (GlobalVars.PurchaseSuc)
        {
            GlobalVars.PurchaseSuc = false;
            PurchasableItem item = m_purchasingItem;
            string receipt = m_purchaseReceipt;
            m_purchasingItem = null;
            m_purchaseReceipt = null;
            if (!string.IsNullOrEmpty(receipt))
            {
                // The server check credits through addMoney once it confirms the receipt.
                DataManager.Instance.checkPurchase(item, receipt);
            }
            else if (item != null)
            {
                addMoney(item.Id, true, true);
            }
            else if (!LoginManager.Instance.IsInSyncUser)
            {
                addMoney(GlobalVars.PurchasingItemName, true, true);
            }
            // During a sync PayVerification has queued the verified item for after it.
        }
    }

    public void FixedUpdate()
    {
        SocialManager.Instance.Update();
        NotificationManager.Singleton.OnUpdate();
    }

    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            SaveLastPlay();
            SaveDataInJson.Instance.SaveFile("ArkEncodingData");
            SaveDataInJson.Instance.SaveFile("ArkEncodingIntArrayData");
        }
    }

    public void OnApplicationQuit()
    {
        SaveLastPlay();
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        SaveDataInJson.Instance.SaveFile("ArkEncodingIntArrayData");
    }

    /// <summary>
    /// Called once the target scene is in. A move into the game scene (GlobalVars.CurAppFlow set
    /// to Game by whoever starts the stage) starts the stage; coming back from the game scene the
    /// flow may still say Game until the map sets it, so that move starts nothing.
    /// </summary>
    public void onChangeScene()
    {
        Blured = false;
        if (GlobalVars.CurAppFlow == TAppFlow.Game && CapsAppLaugher.Instance.m_preScene != "game")
        {
            new GameLogic();
            GameLogic.Singleton.Init();
        }
    }

    /// <summary>
    /// Credits the coins of the store item productId (twice the coins on the first charge, plus
    /// its moon bonus when the purchase asked for it). isPurchase counts it as paid money and for the
    /// charge achievement;
    /// notify closes the buying popup, tells the player and runs the purchase callback.
    /// </summary>
    public void addMoney(string productId, bool isPurchase, bool notify)
    {
        DataItem item = DataManager.Instance.getItemFromIap(productId);
        if (item != null)
        {
            int coins = ((SaveDataInJson.Instance.GetInt("firstCharge") <= 0) ? 2 : 1) * item.m_coinPriceSafe.RealValue;
            DataManager.Instance.addGold(coins);
            DataManager.Instance.addLocalGold(coins);
            SaveDataInJson.Instance.SetInt("firstCharge", 1);
            if (GlobalVars.GiveMoonByGold)
            {
                DataManager.Instance.localGiveMoon(item.m_moonPriceSafe.RealValue);
            }
            if (isPurchase)
            {
                SaveDataInJson.Instance.SetInt("PurchaseInTotal", SaveDataInJson.Instance.GetInt("PurchaseInTotal") + item.m_storePrice);
                DataManager.Instance.PaidCoins += coins;
                DataManager.Instance.addAchivementTarget(AchievementType.Charge, 1);
                if (CapsConfig.EnableGA)
                {
                    GA.API.Business.NewEvent("Purchase:" + productId, "USD", item.m_storePrice);
                }
            }
            SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        }

        if (notify)
        {
            HideBuying();
            ShowMessage("PurchaseSucceed");
            UIWindow.WindowEffectFinished onPurchase = GlobalVars.OnPurchaseFunc;
            GlobalVars.OnPurchaseFunc = null;
            GlobalVars.OnCancelFunc = null;
            if (onPurchase != null)
            {
                onPurchase();
            }
        }
    }

    public void BlurGameArea(bool blur)
    {
        Blured = blur;
    }

    public void SubmitUseItemData(string item)
    {
        if (CapsConfig.EnableGA)
        {
            GA.API.Design.NewEvent("UseItem:" + item + ":Stage" + GlobalVars.CurStageNum, 1f);
        }
    }

    private void HideBuying()
    {
        UIWindow buying = UIWindowManager.Singleton.GetUIWindow("UIBuying");
        if (buying != null)
        {
            buying.HideWindow();
        }
    }

    private void ShowMessage(string key)
    {
        UIMessageBox box = UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
        if (box != null)
        {
            box.setBtnNumber(1);
            box.SetString(Localization.Get(key));
            box.ShowWindow();
        }
    }

    private void onPurchaseComplete(PurchaseEvent e)
    {
        m_purchasingItem = e.PurchasedItem;
        m_purchaseReceipt = e.Receipt;
        GlobalVars.PurchaseSuc = true;
    }

    private void onPurchaseFailed(PurchasableItem item)
    {
        m_purchasingItem = item;
        GlobalVars.PurchaseFailed = true;
    }

    private void onPurchaseCancelled(PurchasableItem item)
    {
        m_purchasingItem = item;
        GlobalVars.PurchaseCancel = true;
    }
}
