// Stand-in for NGUI (Tasharen UI kit): Localization.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

static public class Localization
{
	static string m_language;
	static Dictionary<string, string> m_dictionary;

	// The built-in table: Resources/Localization, "key = value" lines
	static void Load ()
	{
		m_language = "Localization";
		m_dictionary = new Dictionary<string, string>();
		TextAsset asset = Resources.Load("Localization") as TextAsset;
		// Reads key = value lines only; NGUI also reads a CSV with one column per language.
		if (asset != null) m_dictionary = new ByteReader(Encoding.UTF8.GetBytes(asset.text)).ReadDictionary();
	}

	static public void Set (string languageName, Dictionary<string, string> dictionary)
	{
		m_language = languageName;
		m_dictionary = dictionary;
		UILocalize.LocalizeAll();
	}

	static public string Get (string key)
	{
		if (m_dictionary == null) Load();
		string val;
		return m_dictionary.TryGetValue(key, out val) ? val : key;
	}
}
