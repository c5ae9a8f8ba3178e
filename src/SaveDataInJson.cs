/*
 * Keeps the game's saved values in two in-memory hashtables, loads them from PlayerPrefs and
 * writes them back, and also defines a string encryptor and a particle-scaling component.
 * SaveDataInJson is built lazily on first use of Instance. Its constructor decodes both tables,
 * runs version migrations, checks the stored device ID and seeds starting gold. Setters change
 * memory only: table contents reach PlayerPrefs only through SaveFile, which some methods such as
 * DeleteKey and addPurchaseIap call themselves. Stored text is JSON scrambled by encryptByte and
 * restored by decryptString; StringEncryption offers password-and-salt AES, and ScaleEffect
 * rescales child particle systems.
 */
using System.Collections;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using System;


/// <summary>
/// m_ht holds values stored as text plus lists (AntiCheat data, banned tips, pending purchases),
/// and m_htArray holds int arrays; each table is saved under its own PlayerPrefs key.
/// </summary>
public class SaveDataInJson
{
    private static SaveDataInJson m_instance;


    public Hashtable m_ht = new Hashtable();

    public Hashtable m_htArray = new Hashtable();

    /// <summary>
    /// Starts false, and while it stays false the constructor compares the stored device ID with
    /// the current one.
    /// </summary>
    private bool isCheckedFlag = false;

    /// <summary>
    /// Order matters: both tables must be loaded before VersionCheck because migrations read and
    /// rewrite them, and the device check and gold seeding then work on the migrated data.
    /// </summary>
    private SaveDataInJson()
    {
        JsonDataInit("ArkEncodingData");

        JsonIntArrayDataInit("ArkEncodingIntArrayData");

        VersionCheck();
        if (!isCheckedFlag)
        {
            if (!m_ht.ContainsKey("DeviceID"))
            {
                // A save with no ID records the current device ID in memory; it reaches
                // PlayerPrefs with the next SaveFile.
                m_ht["DeviceID"] = GlobalVars.GetDeviceID();
            }
            else if (m_ht["DeviceID"].ToString() != GlobalVars.GetDeviceID())
            {
                // An ID from another device wipes every PlayerPrefs key and starts both tables
                // empty, so the gold seeding below hands out starting money again.
                Debug.Log("===Wrong DeviceID======");
                PlayerPrefs.DeleteAll();
                m_ht = new Hashtable();
                m_htArray = new Hashtable();
            }
        }

        // Gold is seeded as an AntiCheat value only when absent, so existing and migrated balances
        // are kept; it is written only on a later SaveFile.
        if (!m_ht.ContainsKey("gold"))
        {
            AntiCheat ac = new AntiCheat(0);
            ac.RealValue = DataManager.Instance.m_const.m_startMoney;

            saveAntiCheat("gold", ac);
        }
    }

    /// <summary>
    /// Created on first access, so the loading and migration in the constructor happen at that
    /// moment.
    /// </summary>
    public static SaveDataInJson Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new SaveDataInJson();

            }
            return m_instance;

        }
    }

    /// <summary>
    /// Stores the list form from toList under key, replacing any prior value; readAntiCheat
    /// restores it through fromArrayList. Memory only.
    /// </summary>
    public void saveAntiCheat(string key, AntiCheat ac)
    {
        m_ht[key] = ac.toList();
    }

    /// <summary>
    /// Returns the stored value, or defaultValue when the key is absent, by loading into a fresh
    /// AntiCheat.
    /// </summary>
    public int getAntiCheatValue(string key, int defaultValue = 0)
    {
        AntiCheat ac = new AntiCheat(defaultValue);

        readAntiCheat(key, ac, defaultValue);

        return ac.RealValue;
    }

    public void readAntiCheat(string key, AntiCheat ac, int defaultValue = 0)
    {
        if (m_ht.ContainsKey(key))
        {
            // The entry must hold an ArrayList; UpdateTo2 converts older plain-string values into
            // this form.
            ArrayList list = (ArrayList)m_ht[key];
            ac.fromArrayList(list);
        }
        else
        {
            ac.RealValue = defaultValue;
        }
    }

    /// <summary>
    /// Empties both tables in memory only; PlayerPrefs keeps its entries until SaveFile runs for
    /// each key.
    /// </summary>
    public void clearData()
    {
        m_ht.Clear();
        m_htArray.Clear();
    }

    /// <summary>
    /// Replaces the "banTip" entry with a list copy of the set; not saved until SaveFile.
    /// </summary>
    public void saveTipBanList(HashSet<int> l)
    {
        ArrayList tempL = new ArrayList();

        foreach(int k in l)
        {
            tempL.Add(k);
        }
        m_ht["banTip"] = tempL;
    }


    public void readTipBanList(HashSet<int> l)
    {
        // The set is cleared first, so it ends empty when nothing is stored.
        l.Clear();
        if (m_ht.ContainsKey("banTip"))
        {
            ArrayList tempL = (ArrayList)m_ht["banTip"];
            for (int i = 0; i < tempL.Count; i++)
            {
                l.Add((int)tempL[i]);
            }
        }
    }

    /// <summary>
    /// Appends the id to the "buyed" list, creating the list on first use, and saves at once.
    /// Duplicates are kept, so an id added twice is granted twice by restoreIap.
    /// </summary>
    public void addPurchaseIap(string id)
    {
        ArrayList list = null;
        if (!m_ht.ContainsKey("buyed"))
        {
            list = new ArrayList();
            m_ht.Add("buyed", list);
        }

        list = (ArrayList)m_ht["buyed"];
        list.Add(id);
        Debug.Log("addd   iapppppppppppp  " + id);
        SaveFile("ArkEncodingData");
    }

    /// <summary>
    /// Drops the first matching id from the pending list; memory only.
    /// </summary>
    public void removePurchaseIap(string id)
    {
        if (m_ht.ContainsKey("buyed"))
        {
            ArrayList l = (ArrayList)m_ht["buyed"];
            l.Remove(id);
        }

    }


    /// <summary>
    /// Grants every pending id through addMoney, and only then clears the list and saves, so
    /// granted ids are not replayed on the next restore.
    /// </summary>
    public void restoreIap()
    {
        ArrayList list = null;
        if (!m_ht.ContainsKey("buyed"))
        {
            list = new ArrayList();
            m_ht.Add("buyed", list);
        }

        list = (ArrayList)m_ht["buyed"];
        foreach (string id in list)
        {
            Debug.Log(id);
            CapsApplication.Singleton.addMoney(id,false,false);
        }
        list.Clear();
        SaveFile("ArkEncodingData");
    }

    /// <summary>
    /// A save with no CurrentVersion gets the current number, so the loop runs zero times. Older
    /// saves step one version at a time: stored 4 with current 6 runs VersionUpdateTo(5), then
    /// VersionUpdateTo(6). Any step marks downloads to be cleared.
    /// </summary>
    private void VersionCheck()
    {
        if (!HasKeyInt("CurrentVersion"))
        {
            SetInt("CurrentVersion", GlobalVars.m_VersionNum);
        }
        int preVersion = GetInt("CurrentVersion");
        ResourceManager.m_needClearDownload = false;
        for (; preVersion < GlobalVars.m_VersionNum; preVersion++)
        {
            ResourceManager.m_needClearDownload = true;
            VersionUpdateTo(preVersion + 1);
        }
    }
    /// <summary>
    /// Versions with no case, such as 3, 4 or 7, only advance CurrentVersion, which is recorded
    /// after every step.
    /// </summary>
    private void VersionUpdateTo(int VersionNum)
    {
        switch (VersionNum)
        {
            case 1:
                UpdateTo1();
                break;
            case 2:
                UpdateTo2();
                break;
            case 5:
                updateTo5();
                break;
            case 6:
                updateTo6();
                break;
            case 8:
                updateTo8();
                break;
        }
        SetInt("CurrentVersion", VersionNum);
    }

    /// <summary>
    /// Turns a stored total experience into a level under "ward" and removes the old key, so a
    /// second call does nothing. Memory only.
    /// </summary>
    public void changePlayerLevel()
    {
        if (m_ht.ContainsKey("PlayerTotalExp"))
        {
            int exp = GetInt("PlayerTotalExp");
            SetInt("ward", PlayerLvlDataManager.Singleton.CalcPlayerLevel(exp));
            m_ht.Remove("PlayerTotalExp");
        }
    }


    private void updateTo8()
    {
        if (m_ht.ContainsKey("maxHeart"))
        {
            int old = Convert.ToInt32(m_ht["maxHeart"].ToString());
            // A positive old value becomes 6 and zero or less becomes 5; e.g. 3 gives "6" and 0
            // gives "5". Values stay text like the rest of m_ht.
            m_ht["maxHeart"] = old > 0? "6":"5";
        }
        else
        {
            m_ht["maxHeart"] = "5";
        }
    }

    private void updateTo6()
    {
        // Replaces any existing quest star list with an empty one.
        m_htArray["qeustStars"] = new ArrayList();
    }


    /// <summary>
    /// Folds each separate itemc_ count into its item_ count, e.g. 3 plus 2 stores 5, and removes
    /// the itemc_ key; DeleteKey saves m_ht on every pass.
    /// </summary>
    private void updateTo5()
    {
        for (int i = 0; i < DataManager.Instance.m_useItems.Length; i++)
        {
            string key = DataManager.Instance.m_useItems[i];
            AntiCheat item = new AntiCheat(0);

            readAntiCheat("item_" + key, item);

            AntiCheat itemc = new AntiCheat(-110,11);

            readAntiCheat("itemc_" + key, itemc);

            item.RealValue += itemc.RealValue;
            saveAntiCheat("item_" + key, item);
            DeleteKey("itemc_" + key, "ArkEncodingData");
        }
    }

    


    /// <summary>
    /// Moves the gold balance from an older PlayerPrefs key into m_ht as plain text; UpdateTo2
    /// later turns it into an AntiCheat list. If only the bare "gold" pref exists, gold restarts at
    /// 0. Both branches delete the old keys and save.
    /// </summary>
    private void UpdateTo1()
    {
        if (PlayerPrefs.HasKey("com.outlinegames.unibill.currencies.gold.balance"))
        {
            int gold = 0;
            gold = PlayerPrefs.GetInt("com.outlinegames.unibill.currencies.gold.balance");

            m_ht["gold"] = gold.ToString();

            PlayerPrefs.DeleteKey("com.outlinegames.unibill.currencies.gold.balance");
            PlayerPrefs.DeleteKey("gold");


            SaveToPrefsWithEncode("ArkEncodingData");

        }
        else if (PlayerPrefs.HasKey("gold"))
        {
            m_ht["gold"] = "0";
            PlayerPrefs.DeleteKey("gold");
            SaveToPrefsWithEncode("ArkEncodingData");
        }

    }

    /// <summary>
    /// Fills in a missing or empty device ID, then converts item counts, gold and PlayerMoonScrap
    /// stored as numeric text into AntiCheat lists. Entries already holding an ArrayList are
    /// skipped, so running it again changes nothing; int.Parse throws on non-numeric text.
    /// </summary>
    private void UpdateTo2()
    {
        if (!HasKeyInt("DeviceID") || m_ht["DeviceID"].ToString() == string.Empty)
        {
            SetString("DeviceID", GlobalVars.GetDeviceID());
        }
        for (int i = 0; i < DataManager.Instance.m_useItems.Length; i++)
        {
            AntiCheat ac = new AntiCheat(0);
            if (m_ht.ContainsKey("item_" + DataManager.Instance.m_useItems[i]) &&
                m_ht["item_" + DataManager.Instance.m_useItems[i]].GetType() != typeof(ArrayList))
            {
                ac.RealValue = int.Parse(m_ht["item_" + DataManager.Instance.m_useItems[i]].ToString());
                saveAntiCheat("item_" + DataManager.Instance.m_useItems[i], ac);
            }
        } 
        if (m_ht.ContainsKey("gold") && 
            m_ht["gold"].GetType() != typeof(ArrayList))
        {
            AntiCheat ac = new AntiCheat(0);
            ac.RealValue = int.Parse(m_ht["gold"].ToString());
       
            saveAntiCheat("gold", ac);
        }
        if (m_ht.ContainsKey("PlayerMoonScrap") &&
            m_ht["PlayerMoonScrap"].GetType() != typeof(ArrayList))
        {
            AntiCheat ac = new AntiCheat(0);
            ac.RealValue = int.Parse(m_ht["PlayerMoonScrap"].ToString());

            saveAntiCheat("PlayerMoonScrap", ac);
        }
    }

    /// <summary>
    /// True when the key is in PlayerPrefs itself or in m_ht, so a key left in raw PlayerPrefs
    /// counts even when the table lacks it.
    /// </summary>
    public bool HasKeyInt(string key)
    {

        if (PlayerPrefs.HasKey(key))
        {
            return true;
        }
        else if (m_ht.Contains(key))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same test against PlayerPrefs and m_htArray.
    /// </summary>
    public bool HasKeyArray(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return true;
        }
        else if (m_htArray.Contains(key))
        {
            return true;
        }
        return false;
    }

    void CreateXML(string fileName, string thisData)
    {
        // Creates or overwrites the file with the whole text.
        StreamWriter writer = File.CreateText(fileName);
        writer.Write(thisData);
        writer.Close();
    }

    string LoadXML(string filePath)
    {
        // Reads the entire file as one string.
        StreamReader reader = File.OpenText(filePath);
        string s = reader.ReadToEnd();
        reader.Close();
        return s;
    }

    /// <summary>
    /// "ArkEncodingData" selects m_ht and any other key stores m_htArray. The JSON is scrambled by
    /// encryptByte, then PlayerPrefs.Save flushes it to disk.
    /// </summary>
    public void SaveFile(string prefskey)
    {
        string s;
        if ("ArkEncodingData" == prefskey)
        {
            s = JSON.JsonEncode(m_ht);
        }
        else
        {
            s = JSON.JsonEncode(m_htArray);
        }
        s = encryptByte(s);
        PlayerPrefs.SetString(prefskey, s);
        PlayerPrefs.Save();
    }


    /// <summary>
    /// Loads m_ht from prefsKey through decryptString and JSON; with no saved entry it writes the
    /// current table instead. maxHeart defaults to "5" in memory before any migration runs.
    /// </summary>
    private void JsonDataInit(string prefsKey)
    {
        if (PlayerPrefs.HasKey(prefsKey))
        {
            string s1 = PlayerPrefs.GetString(prefsKey);
            string s = decryptString(s1);

            m_ht = (Hashtable)JSON.JsonDecode(s);
        }
        else
        {
            SaveToPrefsWithEncode(prefsKey);
        }

        if (!m_ht.ContainsKey("maxHeart"))
        {
            m_ht["maxHeart"] = "5";
        }
    }

    public void DeleteKey(string key, bool isData)
    {
        // True means the main table and false the int-array table; either table is saved right
        // after the removal.
        DeleteKey(key, isData ? "ArkEncodingData" : "ArkEncodingIntArrayData");
    }


    public void DeleteKey(string key, string prefsKey)
    {
        if ("ArkEncodingData" == prefsKey)
        {
            m_ht.Remove(key);
            SaveFile("ArkEncodingData");
        }
        else
        {
            m_htArray.Remove(key);
            SaveFile("ArkEncodingIntArrayData");
        }
    }

    /// <summary>
    /// Same loading as JsonDataInit, for m_htArray and without defaults.
    /// </summary>
    private void JsonIntArrayDataInit(string prefsKey)
    {
        if (PlayerPrefs.HasKey(prefsKey))
        {
            string s1 = PlayerPrefs.GetString(prefsKey);
            string s = decryptString(s1);

            m_htArray = (Hashtable)JSON.JsonDecode(s);
        }
        else
        {
            SaveToPrefsWithEncode(prefsKey);
        }


    }

    /// <summary>
    /// Adds a copy of data only when str is new; an existing entry is left as is and a log line is
    /// written, so SetIntArray is the way to replace one. Memory only.
    /// </summary>
    public void AddToIntArrayHashTable(string str, int[] data)
    {
        if (m_htArray.ContainsKey(str))
        {
            string version = "update user: " + Convert.ToString(m_htArray["err"]);

            Debug.Log("=AddToHashTable Error:========== " + version);
        
            return;
        }
        else
        {
            ArrayList list = new ArrayList(data);
            m_htArray[str] = list;
        }
        

    }

    /// <summary>
    /// Writes the table through SaveFile, except while GlobalVars.isClearAccount is set, when
    /// nothing is written.
    /// </summary>
    private void SaveToPrefsWithEncode(string prefskey)
    {
        string s;
        if ("ArkEncodingData" == prefskey)
        {
            s = JSON.JsonEncode(m_ht);
        }
        else
        {
            s = JSON.JsonEncode(m_htArray);
        }

        s = encryptByte(s);


        if (!GlobalVars.isClearAccount)
        {
            SaveFile(prefskey);
        }
    }

    /// <summary>
    /// Missing keys read as an empty string, which GetInt and GetFloat turn into 0.
    /// </summary>
    private string LoadFromHashTable(string key)
    {
        if (m_ht.Contains(key))
        {
            return m_ht[key].ToString();
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Replaces m_ht with the AES-decoded main prefs entry, then returns the value as text, or null
    /// when missing.
    /// </summary>
    private string LoadFromPrefsWithDecode(string key)
    {
        string version = PlayerPrefs.GetString("ArkEncodingData");
        version = StringEncryption.DecryptAES(version, "abcdefgh", "abcdefgh");

        m_ht = (Hashtable)JSON.JsonDecode(version);
        if (m_ht.Contains(key))
        {
            return m_ht[key].ToString();
        }
        else
        {
            return null;
        }

    }

    /// <summary>
    /// Null when the table is null or lacks the key.
    /// </summary>
    private object LoadArrayListFromHashTableArray(string key)
    {
        if (m_htArray == null)
        {
            return null;
        }
        if (m_htArray.Contains(key))
        {
            return m_htArray[key];

        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Replaces m_htArray from prefsKey, decoding "{}" when there is no entry. DecryptAES hands
    /// back its input on failure, and a null decode is logged and returns null.
    /// </summary>
    private object LoadArrayListFromPrefsWithDecode(string key, string prefsKey)
    {
        string arrayList = "{}";
        if (PlayerPrefs.HasKey(prefsKey))
        {
            arrayList = PlayerPrefs.GetString(prefsKey);            
        }
        arrayList = StringEncryption.DecryptAES(arrayList, "abcdefgh", "abcdefgh");

        m_htArray = (Hashtable)JSON.JsonDecode(arrayList);
        if (m_htArray == null)
        {
            Debug.LogError(prefsKey + "   " +arrayList);
            return null;
        }

        if (m_htArray.Contains(key))
        {
            return m_htArray[key];

        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Stores the value as text, e.g. 7 becomes "7", which GetInt parses back. Nothing is saved
    /// until SaveFile.
    /// </summary>
    public void SetInt(string key, int data)
    {
        if (!HasKeyInt(key))
        {
            m_ht[key] = data.ToString();
        }
        else
        {
            m_ht[key] = data.ToString();
        }
    }

    public int GetInt(string key)
    {
        int value;
        // TryParse leaves 0 on a missing or non-numeric entry, so absent keys read as 0.
        int.TryParse(LoadFromHashTable(key), out value);
        return value;
    }

    /// <summary>
    /// Text form as in SetInt; GetFloat parses it back.
    /// </summary>
    public void SetFloat(string key, float data)
    {
        if (!HasKeyInt(key))
        {
            m_ht[key] = data.ToString();
        }
        else
        {
            m_ht[key] = data.ToString();
        }
    }

    public float GetFloat(string key)
    {
        float value;
        // Missing or unparsable entries read as 0.
        float.TryParse(LoadFromHashTable(key), out value);
        return value;
    }

    public void SetString(string key, string data)
    {
        
        if (!HasKeyInt(key))
        {
            m_ht[key] = data;
        }
        else
        {
            m_ht[key] = data;
        }
    }

    /// <summary>
    /// Empty string when the key is missing.
    /// </summary>
    public string GetString(string key)
    {
        string value = LoadFromHashTable(key);



        return value;
    }

    /// <summary>
    /// Copies data into a new list that replaces any existing entry; memory only.
    /// </summary>
    public void SetIntArray(string key, int[] data)
    {
        ArrayList list = new ArrayList();


        for (int i = 0; i < data.Length; i++)
        {
            list.Add(data[i]);
        }

        if (!HasKeyArray(key))
        {
            m_htArray[key] = list;
        }
        else
        {
            m_htArray[key] = list;
        }
    }

    /// <summary>
    /// Reads from memory only when prefsKey is "ArkEncodingIntArrayData"; any other key keeps the
    /// empty starting list and gives arrayLength zeros. The result has at least arrayLength slots,
    /// with missing or null ones set to 0: stored [3, 4] with arrayLength 4 gives [3, 4, 0, 0], and
    /// stored [1, 2, 3] with arrayLength 2 gives all three.
    /// </summary>
    public int[] GetIntArray(string key, string prefsKey, int arrayLength = 0)
    {
        int[] data = null;
        ArrayList arrayList = new ArrayList();

        if (prefsKey == "ArkEncodingIntArrayData")
        {
            arrayList = (ArrayList)LoadArrayListFromHashTableArray(key);
        }



        // A missing key gives arrayLength zeros, or an empty array when arrayLength is 0.
        if (arrayList == null)
        {
            data = new int[arrayLength];
            for (int i = 0; i < arrayLength; ++i)
            {
                data[i] = 0;
            }
        }
        else
        {
            data = new int[Mathf.Max(arrayList.Count, arrayLength)];
            for (int i = 0; i < data.Length; i++)
            {
                int agg = 0;
                if (i < arrayList.Count)
                {
                    agg = (arrayList[i] == null) ? 0 : (int)arrayList[i];
                }
                data[i] = agg;
            }
        }



        return data;
    }


    /// <summary>
    /// 更简单的换位加密
    /// </summary>
    /// <param name="json"></param>
    /// <returns></returns>
    public static string encryptByte(string json)
    {
        // Inverts every byte and swaps each adjacent pair, while an odd final byte is only
        // inverted; e.g. bytes 41 42 43 become BD BE BC. Base64 makes the result fit a PlayerPrefs
        // string.
        byte[] temp = Encoding.UTF8.GetBytes(json);
        for (int i = 0; i < temp.Length; i += 2)
        {
            
            temp[i] = (byte)~temp[i];
            if (i + 1 < temp.Length)
            {
                temp[i + 1] = (byte)~temp[i + 1];
                byte t = temp[i];
                temp[i] = temp[i + 1];
                temp[i + 1] = t;
            }
        }
        return System.Convert.ToBase64String(temp);
    }

    /// <summary>
    /// 解密
    /// </summary>
    /// <param name="base64"></param>
    /// <returns></returns>
    public static string decryptString(string base64)
    {
        // Input must be Base64, or FromBase64String throws. The same invert-and-swap undoes
        // itself: a pair (a, b) became (~b, ~a), and a second pass gives back (a, b).
        byte[] temp = System.Convert.FromBase64String(base64);

        for (int i = 0; i < temp.Length; i += 2)
        {
            temp[i] = (byte)~temp[i];
            if (i + 1 < temp.Length)
            {
                temp[i + 1] = (byte)~temp[i + 1];
                byte t = temp[i];
                temp[i] = temp[i + 1];
                temp[i + 1] = t;
            }
        }
        return System.Text.Encoding.UTF8.GetString(temp);
    }
}




/// <summary>
/// 字符加解密算法
/// </summary>
[System.Serializable]
public class StringEncryption
{
    private static byte[] Keys = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

    /// <summary>
    /// AES256加密
    /// </summary>
    /// <remarks>
    /// 根据加密Key和盐生成密匙
    /// </remarks>
    /// 
    /// <param name="encryptString">待加密的字符串</param>
    /// <param name="encryptKey">加密Key</param>
    /// <param name="salt">盐</param>
    public static string EncryptAES(string encryptString, string encryptKey, string salt)
    {
        AesManaged AES = null;
        MemoryStream mStream = null;
        CryptoStream cStream = null;

        try
        {
            // Key and IV come from one PBKDF2 stream: with AesManaged's default 256-bit key and
            // 128-bit block, the first 32 bytes form the key and the next 16 the IV. DecryptAES
            // draws them in the same order.
            Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(encryptKey, Encoding.UTF8.GetBytes(salt));

            AES = new AesManaged();
            AES.Key = key.GetBytes(AES.KeySize / 8);
            AES.IV = key.GetBytes(AES.BlockSize / 8);

            mStream = new MemoryStream();
            cStream = new CryptoStream(mStream, AES.CreateEncryptor(), CryptoStreamMode.Write);

            var toEncryptArray = Encoding.UTF8.GetBytes(encryptString);
            cStream.Write(toEncryptArray, 0, toEncryptArray.Length);
            // Writes the padded last block; without it the output would be cut short.
            cStream.FlushFinalBlock();

            return Convert.ToBase64String(mStream.ToArray());
        }
        catch
        {
            // Any failure returns the input unchanged instead of throwing.
            return encryptString;
        }
        finally
        {
            // Runs on both paths; AES.Clear releases the key material.
            if (cStream != null)
                cStream.Close();

            if (mStream != null)
                mStream.Close();

            if (AES != null)
                AES.Clear();
        }
    }

    /// <summary>
    /// AES256解密
    /// </summary>
    /// <remarks>
    /// 根据加密Key和盐生成密匙
    /// </remarks>
    /// 
    /// <param name="decryptString">待解密的字符串</param>
    /// <param name="decryptKey">解密Key</param>
    /// <param name="salt">盐</param>
    public static string DecryptAES(string decryptString, string decryptKey, string salt)
    {
        AesManaged AES = null;
        MemoryStream mStream = null;
        CryptoStream cStream = null;

        try
        {
            // Must use the same key, salt and draw order as EncryptAES to get matching key and IV
            // bytes.
            Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(decryptKey, Encoding.UTF8.GetBytes(salt));

            AES = new AesManaged();
            AES.Key = key.GetBytes(AES.KeySize / 8);
            AES.IV = key.GetBytes(AES.BlockSize / 8);

            mStream = new MemoryStream();
            cStream = new CryptoStream(mStream, AES.CreateDecryptor(), CryptoStreamMode.Write);

            // Input must be Base64 ciphertext; a wrong key usually fails the padding check at
            // FlushFinalBlock.
            var toEncryptArray = Convert.FromBase64String(decryptString);
            cStream.Write(toEncryptArray, 0, toEncryptArray.Length);
            cStream.FlushFinalBlock();

            return Encoding.UTF8.GetString(mStream.ToArray(), 0, mStream.ToArray().Length);
        }
        catch
        {
            // Any failure returns the input as given, so text that was never encrypted comes back
            // unchanged.
            return decryptString;
        }
        finally
        {

            if (cStream != null)
                cStream.Close();
            if (mStream != null)
                mStream.Close();
            if (AES != null)
                AES.Clear();
        }
    }


}


/// <summary>
/// Scales the start size and speed of child particle systems by a global factor and, when
/// m_scaleByParent is set, rebuilds them every frame from the parent's x scale.
/// </summary>
public class ScaleEffect : MonoBehaviour
{
    public bool m_controlByGlobal = true;

    public ParticleSystem[] m_particles;
    public bool m_scaleByParent;
    private bool m_hasInit;

    private float[] m_startScale;
    private float[] m_startSpeed;


    private Transform m_tran;

    public float m_parentScaleX;

    public void Awake()
    {
        // Cached transform; Update calls Awake again to refresh it when there is no parent.
        m_tran = transform;
    }

    /// <summary>
    /// Runs once. The originals are captured before the global factor is applied, so Update can
    /// rebuild values without counting that factor twice.
    /// </summary>
    public void init()
    {
        if (!m_hasInit)
        {
            m_particles = GetComponentsInChildren<ParticleSystem>();

            if (m_scaleByParent)
            {
                m_startScale = new float[m_particles.Length];
                m_startSpeed = new float[m_particles.Length];
                for (int i = 0; i < m_particles.Length; i++)
                {
                    m_startScale[i] = m_particles[i].startSize;
                    m_startSpeed[i] = m_particles[i].startSpeed;

                }
            }

            if (m_controlByGlobal)
            {
                for (int i = 0; i < m_particles.Length; i++)
                {
                    changeScale(m_particles[i], DataManager.Instance.m_globalParticleScale);

                }
            }
            m_hasInit = true;
        }
    }

    void Start()
    {
        init();
    }

    void changeScale(ParticleSystem ps, float f)
    {
        // Multiplies the current values, so a second call compounds the factor.
        ps.startSize *= f;
        ps.startSpeed *= f;
    }

    void Update()
    {

        if (m_scaleByParent)
        {
            // With no parent, refresh the cached transform and skip this frame.
            if(m_tran.parent == null)
            {
                Awake();
                return;
            }
            // Built from the captured originals rather than current values, so scaling never piles
            // up across frames. E.g. size 2, parent x scale 1.5, m_parentScaleX 1 and global
            // factor 0.8 give 2 x 1.5 x 0.8 = 2.4. m_parentScaleX must be non-zero.
            float scale = m_tran.parent.localScale.x / m_parentScaleX;
            if (m_controlByGlobal)
            {
                scale *= DataManager.Instance.m_globalParticleScale;
            }
            for (int i = 0; i < m_particles.Length; i++)
            {
                m_particles[i].startSize = m_startScale[i] * scale;
                m_particles[i].startSpeed = m_startSpeed[i] * scale;
            }
        }


    }
}
