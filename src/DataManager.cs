/*
 * Holds the game's configuration assets and reads and writes player-owned values through
 * SaveDataInJson: gold, local gold, moon coins and item counts, each stored as an
 * AntiCheat-wrapped entry, plus a separate encrypted PlayerPrefs tally of gold changes. Awake
 * registers the singleton and initialises the item, achievement and tutorial databases. It then
 * loads that tally, optional loading tips and ten achievement targets, so other scripts should
 * reach Instance only after it has run. In-app purchases go through doCheckPurchase, which stores
 * the receipt before posting it to the server and removes it once a reply arrives. Start calls
 * restorePurchase, which re-sends any receipts still stored, one at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonOrg;

/// <summary>
/// 数据管理器
/// </summary>
public class DataManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null before Awake and after this
    /// object is destroyed.
    /// </summary>
    private static DataManager m_instance;


    /// <summary>
    /// Item ids, not items: getUsedItem resolves them by index through m_allItems.m_dict, and
    /// clearAllItemChange walks this list to reset usage counters.
    /// </summary>
    public string[] m_useItems;
    /// <summary>
    /// Item ids resolved by index through m_allItems.m_dict in getStoreItem.
    /// </summary>
    public string[] m_storeItems;
    public ItemDataBase m_allItems;
    public LevelBGConfig m_levelBg;
    public ToturialDB m_toturialDB;
    public FogSettings m_fogSettings;
    public LoadingTipList m_loadingTips;
    public AchiveDataList m_achives;
    public Const m_const;
    public LevelQuestDatas m_levelQuests;  // 关卡任务
    /// <summary>
    /// Compared with DataItem.m_id in isMaxHeartItem, after the incoming store product id has been
    /// mapped to its item.
    /// </summary>
    public string[] m_maxHeartItem; // 免费心的物品id
    /// <summary>
    /// 坐标数据
    /// </summary>
    public MapDataList m_mapDatas;

    /// <summary>
    /// Awake fills one entry for each enum value 0 to 9; lookups for any other AchievementType find
    /// no key.
    /// </summary>
    public Dictionary<AchievementType, AchiveState> m_achiveTarget = new Dictionary<AchievementType, AchiveState>();
    
    public Color m_defaultTextColor;//角色默认字色
    /// <summary>
    /// 附属coin的粒子的大小
    /// </summary>
    public float m_globalParticleScale = 1;
    public float m_originalScale = 1;

    public int m_totalCoin;
    /// <summary>
    /// 作弊锁
    /// </summary>
    public bool m_checkCheatLock;

    /// <summary>
    /// Holds the "cheat" flag plus one running total per key added by changeCheckCheat; it is
    /// persisted as encrypted JSON under the PlayerPrefs key "checkCheat".
    /// </summary>
    public Hashtable m_checkCheatDict = new Hashtable();

    /// <summary>
    /// 是否为正在检测状态
    /// </summary>
    private bool m_isChecking =false;
    

    public DataManager()
    {
    }

    public static DataManager Instance
    {
        get { return m_instance; }
    }

    /// <summary>
    /// Unboxes the "cheat" entry; loadCheckCheat writes false there when nothing is stored, but a
    /// stored dictionary without that key leaves null, which the bool cast cannot unbox.
    /// </summary>
    public bool IsCheatUser
    {
        get
        {
            return (bool)m_checkCheatDict["cheat"];
        }

        set
        {
            m_checkCheatDict["cheat"] = value;
        }
    }


    /// <summary>
    /// Runs after Awake, so m_banTip already holds the saved ban list; HashSet makes the second Add
    /// of 1 a no-op. These direct Adds are not saved unless a later addBanTip writes the whole set.
    /// </summary>
    void Start()
    {
        if (PayVerification.IsEnable())
        {
            m_banTip.Add(1);
        }

        if (ZalsaRixSDK.IsEnable())
        {
            m_banTip.Add(1);
        }

        // Re-sends any receipts left stored from earlier sessions.
        restorePurchase();
    }

    void Awake()
    {
        m_instance = this;
        m_achives.init();
        m_allItems.init();
        m_toturialDB.init();
        // Loaded before anything can read IsCheatUser.
        loadCheckCheat();
        // The tips file is optional; without it m_loadingTips keeps the content it already has.
        if (System.IO.File.Exists(Application.persistentDataPath + "/tips.txt"))
        {
            string str = System.IO.File.ReadAllText(Application.persistentDataPath + "/tips.txt");
            Hashtable t = (Hashtable)JSON.JsonDecode(str);
            m_loadingTips.loadFormJson(t);
        }

        // The save key is "Archivement_" followed by the enum name, because string concatenation
        // calls ToString on the enum value.
        for (int i = 0; i < 10; i++)
        {
            AchiveState state = new AchiveState();
            state.m_type = (AchievementType)i;
            state.m_target = SaveDataInJson.Instance.GetInt("Archivement_" + state.m_type);
            m_achiveTarget[state.m_type] = state;
        }

        // The saved ban list is merged into m_banTip first, then tip 3 is added in memory; the
        // repeated Add has no effect on a set.
        SaveDataInJson.Instance.readTipBanList(m_banTip);
        m_banTip.Add(3);
        m_banTip.Add(3); //只要创建了这个对象就可以不显示了... 
        // A missing "anonymous" pref counts as 0, and 0 clears the Facebook achievement target in
        // memory. AchiveState is a reference type, so fbState changes the dictionary entry itself.
        int isFacebook = 0;
        if (PlayerPrefs.HasKey("anonymous"))
        {
            isFacebook = PlayerPrefs.GetInt("anonymous");
        }
        if (isFacebook == 0)
        {
            AchiveState fbState = m_achiveTarget[AchievementType.FaceBook];
            fbState.m_target = 0;
        }
    }

    /// <summary>
    /// Tip ids excluded when getTip asks m_loadingTips for a tip.
    /// </summary>
    HashSet<int> m_banTip = new HashSet<int>();
    /// <summary>
    /// Saves the whole set each call, including ids that were added directly elsewhere.
    /// </summary>
    public void addBanTip(int i)
    {
        m_banTip.Add(i);
        SaveDataInJson.Instance.saveTipBanList(m_banTip);
    }


    public string getTip(int level, bool before)
    {
        return m_loadingTips.getTip(level, before, m_banTip);
    }

    /// <summary>
    /// Calls refreshState on every achievement state, passing sendMsg through.
    /// </summary>
    public void refreshAllAchive(bool sendMsg)
    {
        UIMapHeart mapheart = UIWindowManager.Singleton.GetUIWindow<UIMapHeart>();
        foreach (AchiveState state in m_achiveTarget.Values)
        {
            state.refreshState(sendMsg);
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException for any type that Awake did not fill.
    /// </summary>
    public AchiveState getAchivementState(AchievementType type)
    {

        return m_achiveTarget[type];
    }

    /// <summary>
    /// Counts states whose group in m_achives.m_dict is active and whose m_state is above 0; a type
    /// with no group makes the lookup throw.
    /// </summary>
    public int getReadyAchiveCount()
    {
        int count = 0;
        foreach (AchiveState state in m_achiveTarget.Values)
        {
            AchiveGroup g = m_achives.m_dict[state.m_type];
            if (g.m_isActive && state.m_state > 0)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// 增加成就
    /// </summary>
    /// <param name="type"></param>
    /// <param name="add"></param>
    public void addAchivementTarget(AchievementType type, int add)
    {
        m_achiveTarget[type].m_target += add;
        m_achiveTarget[type].refreshState(true);
    }

    /// <summary>
    /// Expects a store product id that matches some item's m_productId; getItemFromIap returns null
    /// otherwise, and reading m_id from null throws.
    /// </summary>
    public bool isMaxHeartItem(string id)
    {
        Debug.Log(id);
        DataItem itm = getItemFromIap(id);
        Debug.Log(itm);
        for (int i = 0; i < m_maxHeartItem.Length; i++)
        {
            if (itm.m_id == m_maxHeartItem[i])
            {
                return true;
            }
        }
        return false;
    }



    /// <summary>
    /// Linear scan by m_productId returning the first match or null; it does the same search as
    /// getItemFromIap.
    /// </summary>
    public DataItem getIapItem(string id)
    {
        for (int i = 0; i < m_allItems.m_items.Length; i++)
        {
            if(id == m_allItems.m_items[i].m_productId)
            {
                return m_allItems.m_items[i];
            }
        }
        return null;
    }


    /// <summary>
    /// 请不要直接写入
    ///  
    /// </summary>
    public int Gold
    {
        get
        {
            AntiCheat c = new AntiCheat(0);
            SaveDataInJson.Instance.readAntiCheat("gold", c, 0);
            return c.RealValue;
        }
    }

    /// <summary>
    /// Plain PlayerPrefs value "PC", written as 0 on the first read when absent.
    /// </summary>
    public int PaidCoins {
        get
        {
            if (!PlayerPrefs.HasKey("PC"))
            {
                PlayerPrefs.SetInt("PC", 0);
            }
            return PlayerPrefs.GetInt("PC");
        }
        set
        {
            PlayerPrefs.SetInt("PC", value);
        }
    }

    /// <summary>
    /// 增加计算金币 同步金币账务数据
    /// </summary>
    /// <param name="num"></param>
    public void addLocalGold(int num)
    {
        if (num > 0)
        {
            AntiCheat c = new AntiCheat(0);
            SaveDataInJson.Instance.readAntiCheat("localGold", c, 0);
            c.RealValue = c.RealValue + num;
            SaveDataInJson.Instance.saveAntiCheat("localGold", c);
        }
    }

    /// <summary>
    /// 减少计算金币 ...
    /// </summary>
    /// <param name="num"></param>
    public void subLocalGold(int num)
    {
        if (num > 0)
        {
            AntiCheat c = new AntiCheat(0);
            SaveDataInJson.Instance.readAntiCheat("localGold", c, 0);
            c.RealValue = c.RealValue - num;
            SaveDataInJson.Instance.saveAntiCheat("localGold", c);
        }
    }


    
    /// <summary>
    /// 本地赠送月币
    /// </summary>
    /// <param name="num"></param>
    public void localGiveMoon(int num)
    {
        if (num > 0)
        {
            AntiCheat c = new AntiCheat(0);
            SaveDataInJson.Instance.readAntiCheat("moonCoin", c, 0);
            c.RealValue = c.RealValue + num;
            SaveDataInJson.Instance.saveAntiCheat("moonCoin", c);
        }
    }


    /// <summary>
    /// After saving the new balance, the same positive amount is added to the "gold" total in the
    /// cheat tally.
    /// </summary>
    public void addGold(int num)
    {
        if (num > 0)
        {            
            AntiCheat c = new AntiCheat(0);
            SaveDataInJson.Instance.readAntiCheat("gold", c, 0);
            c.RealValue = c.RealValue + num;
            SaveDataInJson.Instance.saveAntiCheat("gold", c);
            changeCheckCheat("gold", num);
        }
    }

    /// <summary>
    /// Returns false and changes nothing when num is not positive or the balance is short: with 30
    /// gold, subGold(50) fails, while subGold(20) saves 10 and records -20 in the tally.
    /// </summary>
    public bool subGold(int num)
    {
        if (num > 0)
        {
            AntiCheat c = new AntiCheat(0);
            SaveDataInJson.Instance.readAntiCheat("gold", c, 0);
            if (c.RealValue >= num)
            {
                c.RealValue = c.RealValue - num;
                SaveDataInJson.Instance.saveAntiCheat("gold", c);
                changeCheckCheat("gold", -num);
                return true;
            }
        }
        return false;
    }



    /// <summary>
    /// The tally is JSON-encoded, then encrypted with StringEncryption.EncryptAES before it is
    /// stored.
    /// </summary>
    private void saveCheckCheat()
    {
        string str = JSON.JsonEncode(m_checkCheatDict);
        str = StringEncryption.EncryptAES(str, "abcdefgh", "abcdefgh");
        PlayerPrefs.SetString("checkCheat", str);
    }

    private void loadCheckCheat()
    {
        if (PlayerPrefs.HasKey("checkCheat"))
        {
            string str = PlayerPrefs.GetString("checkCheat");
            // A stored value starting with '{' is treated as plain JSON, and anything else is
            // decrypted first, so both forms load. An empty stored string has no index 0 and
            // throws here.
            if (str[0] != '{')
            {
                str = StringEncryption.DecryptAES(str, "abcdefgh", "abcdefgh");
            }
            m_checkCheatDict = (Hashtable)JSON.JsonDecode(str);
        }
        else
        {
            m_checkCheatDict["cheat"] = false; // 初始化 不是作弊玩家....
        }
    }

    public void applyCheckCheat(JsonObject dict)
    {
    }

    /// <summary>
    /// Keeps only the "cheat" flag, drops every running total and saves; the lock is held for the
    /// duration.
    /// </summary>
    public void clearCheckCheat()
    {
        m_checkCheatLock = true;
        object isCheat = m_checkCheatDict["cheat"];
        
        m_checkCheatDict.Clear();
        m_checkCheatDict["cheat"] = isCheat;
        saveCheckCheat(); //存档... 
        m_checkCheatLock = false;
    }

    /// <summary>
    /// 改变校验
    /// </summary>
    /// <param name="key"></param>
    public void changeCheckCheat(string key,int ins)
    {
        // StartCoroutine runs the body at once up to its first yield, so when m_checkCheatLock is
        // false the tally is updated and saved before this returns.
        StartCoroutine(changeCheckCheatData(key, ins));
    }


    /// <summary>
    /// Waits a frame at a time while the lock is set, then adds ins to the existing total or starts
    /// a new one: "gold" at 100 followed by subGold(20) gives 80.
    /// </summary>
    private IEnumerator changeCheckCheatData(string key,int ins)
    {
        while (m_checkCheatLock)
        {
            yield return null;
        }
        if (m_checkCheatDict.ContainsKey(key))
        {
            m_checkCheatDict[key] = (int)m_checkCheatDict[key] + ins;
        }
        else
        {
            m_checkCheatDict[key] = ins;
        }
        saveCheckCheat(); //存档... 
    }


    /// <summary>
    /// Pending receipts live in the save's "rece" table, with the receipt text as key and the
    /// product id as value. The table is written to file before the server request, so it remains
    /// stored if no reply ever arrives.
    /// </summary>
    private void saveToReceipt(string id, string rece)
    {
        Hashtable ht = null;
        if (SaveDataInJson.Instance.m_ht.ContainsKey("rece"))
        {
            ht = (Hashtable)SaveDataInJson.Instance.m_ht["rece"];
        }
        else
        {
            ht = new Hashtable();
            SaveDataInJson.Instance.m_ht["rece"] = ht;
        }
        ht[rece] = id;
        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
    }

    /// <summary>
    /// Does nothing when no "rece" table exists yet.
    /// </summary>
    private void removeRece(string rece)
    {
        if (SaveDataInJson.Instance.m_ht.ContainsKey("rece"))
        {
            Hashtable ht = (Hashtable)SaveDataInJson.Instance.m_ht["rece"];
            ht.Remove(rece);
            SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        }
    }

    /// <summary>
    /// A null ht marks this as a new purchase, so the receipt is stored before checking.
    /// </summary>
    public void checkPurchase(PurchasableItem item, string receipt)
    {
        StartCoroutine(doCheckPurchase(receipt, item.Id, item.localizedPriceString,null));
    }

    /// <summary>
    /// 用于购买...
    /// </summary>
    /// <param name="receipt"></param>
    /// <param name="product"></param>
    /// <param name="price"></param>
    /// <returns></returns>
    public IEnumerator doCheckPurchase(string receipt, string product, string price,Hashtable ht)
    {
        m_isChecking = true;
        if (ht == null)
        {
            saveToReceipt(product, receipt); //如果服务器超时?
        }
        
        string app = "ff";
        // The server reply must echo this value; any other token is treated as a failed check.
        string token = Random.Range(10000000, 99990000).ToString(); //取个可以辨识的...
        string op = "check";
        string url = ServerAddress.Url + "/yhzh/invite";

        WWWForm form = new WWWForm();
        Hashtable t = new Hashtable();
        t.Add("AppID", app);
        t.Add("opid", op);
        t.Add("DeviceID", GlobalVars.GetDeviceID());
        t.Add("ProductID", product);
        t.Add("Price", price);
        t.Add("Token", token);
        t.Add("Receipt", receipt);
        form.AddField("data", JSON.JsonEncode(t));



        Debug.Log("[check] start check");
        WWW w = new WWW(url, form);
        float time = 0;
        // Unscaled time keeps the 15-second limit running even when Time.timeScale is 0.
        while (!w.isDone && time < 15)
        {
            time += Time.unscaledDeltaTime;
            yield return null;
        }

        bool error = false;
        if (!string.IsNullOrEmpty(w.error) || time > 15)
        {
            Debug.Log(w.error);
            error = true;
        }
        else
        {
            // Both branches remove the receipt as soon as any reply arrives, before verification
            // is checked, so a purchase the server rejects is not retried by restorePurchase.
            if (ht == null)
            {
                Debug.Log("remove  rece  buy");
                removeRece(receipt);
            }
            else
            {
                Debug.Log("remove rece restore");
                removeRece(receipt);
            }
            Hashtable dict = (Hashtable)JSON.JsonDecode(w.text);
            if (dict["Token"].ToString() == token)
            {
                if ((bool)dict["VerifyStatus"])
                {
                    Debug.Log("[check]server check purchase success");
                    // Restores and synced users only accumulate the item's coin price in the saved
                    // "addMoney" value; with 200 stored and a 100-coin item, 300 is saved. Other
                    // purchases are credited through mApp.addMoney.
                    if (ht != null || LoginManager.Instance.IsInSyncUser)
                    {
                        int amount = SaveDataInJson.Instance.GetInt("addMoney");
                        DataItem dt = getItemFromIap(product);
                        SaveDataInJson.Instance.SetInt("addMoney", amount + dt.m_coinPriceSafe.RealValue);
                        SaveDataInJson.Instance.SaveFile("ArkEncodingData");
                    }
                    else
                    {
                        CapsAppLaugher.Instance.mApp.addMoney(product, true, true);
                    }
                }
                else
                {
                    Debug.Log("[check]server check purchase failed");
                    error = true;
                }
            }
            else
            {
                Debug.Log("[check]server check purchase token unmatch");
                error = true;
            }
        }

        // Errors hide the "UIBuying" window if it is open, and clear m_isChecking so doRestore can
        // move on to the next receipt.
        if (error)
        {
            Debug.Log("[check]check server error");
            // 如果服务器错误  回退...
            UIWindow uw = UIWindowManager.Singleton.GetUIWindow("UIBuying");
            if (uw != null)
            {
                uw.HideWindow();
            }
            m_isChecking = false;
            yield break;
        }

        // The "confirm" request reuses the table with only the operation and receipt; its response
        // is awaited but not read.
        op = "confirm";
        t.Clear();
        t.Add("opid", op);
        t.Add("Receipt", receipt);

        form = new WWWForm();
        form.AddField("data", JSON.JsonEncode(t));
        w = new WWW(url, form);
        yield return w;
        m_isChecking = false;
    }


    /// <summary>
    /// IsRestoreing stays true until doRestore has gone through every receipt; when there is no
    /// "rece" table, nothing starts and the flag is left unchanged.
    /// </summary>
    public void restorePurchase()
    {
        
        if (SaveDataInJson.Instance.m_ht.ContainsKey("rece"))
        {
            IsRestoreing = true;
            Hashtable ht = (Hashtable)SaveDataInJson.Instance.m_ht["rece"];
            Debug.Log("restore number " + ht.Count);
            StartCoroutine(doRestore(ht));
        }
    }

    public bool IsRestoreing { get; set; }

    /// <summary>
    /// Keys are copied into a set first, because doCheckPurchase removes entries from this same
    /// Hashtable, and enumerating a Hashtable while it changes throws. Restored checks send a
    /// single space as the price.
    /// </summary>
    private IEnumerator doRestore(Hashtable ht)
    {
        HashSet<string> set = new HashSet<string>();
        foreach (object k in ht.Keys)
        {
            set.Add(k.ToString() );
        }
        Debug.Log("set number " + set.Count);
        foreach (string rece in set)
        {
            string pro = ht[rece].ToString();
            Debug.Log("product " + pro);
            
            m_isChecking = true;
            StartCoroutine(doCheckPurchase(rece, pro, " ",ht));
            while (m_isChecking)
            {
                yield return null;
            }
        }
        IsRestoreing = false;
    }

    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    public DataItem getItemById(string id)
    {
        DataItem ret = null;
        m_allItems.m_dict.TryGetValue(id, out ret);
        return ret;
    }

    /// <summary>
    /// Falls back to the first gold key when no m_id matches level; an empty m_goldKey array makes
    /// that fallback throw.
    /// </summary>
    public DataItem getGoldKey(string level)
    {
        for (int i = 0; i < m_allItems.m_goldKey.Length; i++)
        {
            if (m_allItems.m_goldKey[i].m_id == level)
            {
                return m_allItems.m_goldKey[i];
            }
        }
        return m_allItems.m_goldKey[0];
    }




    /// <summary>
    /// Returns the stored total only, with recorded usage not subtracted.
    /// </summary>
    public int getItemOldNumber(string id)
    {
        AntiCheat c = new AntiCheat(0);
        SaveDataInJson.Instance.readAntiCheat("item_" + id, c, 0); //计算使用量...
        int oldnum = c.RealValue;
        return oldnum;
    }

    /// <summary>
    /// Current count is the stored total minus recorded usage, for example "item_" 5 and "itemc_" 2
    /// give 3; the same AntiCheat object is reused for both reads.
    /// </summary>
    public int getItemNumber(string id)
    {
        AntiCheat c = new AntiCheat(0);
        SaveDataInJson.Instance.readAntiCheat("item_" + id, c, 0); //计算使用量...
        int oldnum = c.RealValue;
        SaveDataInJson.Instance.readAntiCheat("itemc_" + id, c, 0);
        int num = oldnum - c.RealValue;
        return num;
    }

    /// <summary>
    /// Usage recorded since the last addItemNumber or clear.
    /// </summary>
    public int getItemChange(string id)
    {
        AntiCheat c = new AntiCheat(0);
        SaveDataInJson.Instance.readAntiCheat("itemc_" + id, c, 0);
        int num = c.RealValue;
        return num;
    }

    /// <summary>
    /// 赠送一下道具
    /// </summary>
    /// <param name="id"></param>
    /// <param name="n"></param>
    public void giveItemIns(string id, int n)
    {
        AntiCheat c = new AntiCheat(0);
        SaveDataInJson.Instance.readAntiCheat("item_" + id, c, 0);

        c.RealValue += n;
        SaveDataInJson.Instance.saveAntiCheat("item_" + id, c);
    }


    /// <summary>
    /// 设置道具数量
    /// </summary>
    /// <param name="id"></param>
    /// <param name="n"></param>
    public void giveItem(string id, int n)
    {
        AntiCheat c = new AntiCheat(0);

        c.RealValue = n;
        SaveDataInJson.Instance.saveAntiCheat("item_" + id, c);

    }



    /// <summary>
    /// 增加数量
    /// </summary>
    /// <param name="id"></param>
    /// <param name="n"></param>
    public void addItemNumber(string id, int n)
    {
        int num = getItemNumber(id);
        num = num + n;
        AntiCheat c = new AntiCheat(0);
        c.RealValue = num;
        SaveDataInJson.Instance.saveAntiCheat("item_" + id, c);

        c = new AntiCheat(-110, 11);
        SaveDataInJson.Instance.readAntiCheat("itemc_" + id, c, 0);
        c.RealValue = 0;
        SaveDataInJson.Instance.saveAntiCheat("itemc_" + id, c);

    }
    /// <summary>
    /// 清理使用量
    /// </summary>
    /// <param name="id"></param>
    public void clearItemChange(string id)
    {
        SaveDataInJson.Instance.DeleteKey("itemc_" + id, "ArkEncodingData");
    }

    /// <summary>
    /// 清理所有使用量
    /// </summary>
    public void clearAllItemChange()
    {
        for (int i = 0; i < m_useItems.Length; i++)
        {
            SaveDataInJson.Instance.DeleteKey("itemc_" + m_useItems[i], "ArkEncodingData");

        }
    }

    /// <summary>
    /// 减少数量
    /// </summary>
    /// <param name="id"></param>
    /// <param name="n"></param>
    public void subItemNumber(string id, int n)
    {
        if (n <= 0)
        {
            return;
        }
        AntiCheat c = new AntiCheat(-110,11);
        SaveDataInJson.Instance.readAntiCheat("itemc_" + id, c, 0);
        c.RealValue = c.RealValue + n;
        SaveDataInJson.Instance.saveAntiCheat("itemc_" + id, c);

    }

    /// <summary>
    /// Uses the coin price, or the moon price when the coin price is not positive, multiplied by
    /// discount and quantity and rounded up. Price 15, discount 0.9 and num 3 give 40.5, which
    /// becomes 41; num 0 or less returns 0.
    /// </summary>
    public int getItemPrice(DataItem it, int num = 1)
    {
        if (num > 0)
        {
            int coinPrice = it.m_coinPriceSafe.RealValue;
            if (coinPrice <= 0)
            {
                coinPrice = it.m_moonPriceSafe.RealValue;
            }
            return Mathf.CeilToInt(coinPrice * it.m_discount * num);
        }
        return 0;
    }


    /// <summary>
    /// An index outside m_useItems throws; an id missing from the dictionary returns null.
    /// </summary>
    public DataItem getUsedItem(int index)
    {
        DataItem ret = null;
        m_allItems.m_dict.TryGetValue(m_useItems[index], out ret);
        return ret;
    }

    /// <summary>
    /// Same lookup as getUsedItem, over m_storeItems.
    /// </summary>
    public DataItem getStoreItem(int index)
    {
        DataItem ret = null;
        m_allItems.m_dict.TryGetValue(m_storeItems[index], out ret);
        return ret;
    }

    void OnDestroy()
    {
        m_instance = null;
    }

    void Update()
    {

    }

    public DataItem getItemFromIap(string id)
    {
        for (int i = 0; i < m_allItems.m_items.Length; i++)
        {
            if (m_allItems.m_items[i].m_productId == id)
            {
                return m_allItems.m_items[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first item whose m_purchaseEnum equals e, or null.
    /// </summary>
    public DataItem getItemFromPurchase(PurchasedItem e)
    {
        for (int i = 0; i < m_allItems.m_items.Length; i++)
        {
            if (m_allItems.m_items[i].m_purchaseEnum == e)
            {
                return m_allItems.m_items[i];
            }
        }
        return null;
    }


    /// <summary>
    /// Picks the cheapest item that has a product id and costs at least coin, or null. With prices
    /// 100, 500 and 1200 and coin 300, the 500 item wins; on equal prices the earlier item is kept
    /// because the comparison is strict.
    /// </summary>
    public DataItem getLeastMoneyItem(int coin)
    {
        DataItem dt = null;
        for (int i = 0; i < m_allItems.m_items.Length; i++)
        {
            DataItem it = m_allItems.m_items[i];
            if (!string.IsNullOrEmpty(it.m_productId) && it.m_coinPriceSafe.RealValue >= coin)
            {
                if (dt == null || dt.m_coinPriceSafe.RealValue > it.m_coinPriceSafe.RealValue)
                {
                    dt = it;
                }
            }
        }
        return dt;
    }
}
