/*
 * Finds the text of config files. A copy downloaded into persistentDataPath (listed in Index by
 * CloudStore.DownloadConfig) wins over the text bundled in Resources (or Resources/Config). When
 * the save says the app was updated, the downloaded copies are dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ResourceManager
{
    private static ResourceManager m_instance;

    /// <summary>
    /// Downloaded config files and their versions.
    /// </summary>
    public static Dictionary<string, int> Index = new Dictionary<string, int>();
    /// <summary>
    /// Set by SaveDataInJson when the save version moved forward.
    /// </summary>
    public static bool m_needClearDownload = false;

    public static ResourceManager Singleton
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new ResourceManager();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// Reads the download index; after an app update the downloaded files go and the index starts
    /// empty.
    /// </summary>
    public static void LoadIndex()
    {
        Index = CloudStore.loadDownloadIndex();
        if (m_needClearDownload)
        {
            foreach (string name in Index.Keys)
            {
                File.Delete(Path.Combine(Application.persistentDataPath, name));
            }
            Index.Clear();
            CloudStore.saveIndex(Index);
            m_needClearDownload = false;
        }
    }

    public string LoadTextFile(string name)
    {
        string path = Path.Combine(Application.persistentDataPath, name);
        if (Index.ContainsKey(name) && File.Exists(path))
        {
            return File.ReadAllText(path);
        }

        TextAsset asset = Resources.Load(name) as TextAsset;
        if (asset == null)
        {
            asset = Resources.Load("Config/" + name) as TextAsset;
        }
        return asset.text;
    }

    /// <summary>
    /// The columns of one table row, split at tabs and spaces.
    /// </summary>
    public static string[] loadTextDataFromString(string line)
    {
        return line.Split(new char[] { '\t', ' ', '\r' }, StringSplitOptions.RemoveEmptyEntries);
    }
}
