/*
 * Static helpers shared across the game. They cover resource loading and instantiation, camera
 * visibility, interpolation, parsing and joining of arrays and strings, and an MD5 hex digest.
 * They also include PlayerPrefs wrappers that store int arrays as comma lists, and list shuffling.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;

public class Utils
{
	/// <summary>
	/// Returns null when no resource exists at the path, and also when the loaded object is not a
	/// GameObject.
	/// </summary>
	public static GameObject CreateGO(string prefab_path)
	{		
		UnityEngine.Object go = Resources.Load(prefab_path);
		if(go == null)
		{
			return null;
		}
		return GameObject.Instantiate(go) as GameObject;			
	}
	public static bool IsShowInCamera(Camera c, GameObject o)
	{
		Vector3 screenPos = c.WorldToScreenPoint(o.transform.position);
		// A negative z means the point is behind the camera. Points exactly on a screen edge still
		// count as visible.
		if(screenPos.x < 0 || screenPos.y < 0 || screenPos.z < 0)
			return false;
		if(screenPos.x > Screen.width || screenPos.y > Screen.height)
			return false;
		return true;
	}
	/// <summary>
	/// Returns where cur_value sits between start and end, without clamping: start 10, end 20 and
	/// cur 15 give 0.5, while cur 25 gives 1.5. Equal ends return 0 to avoid dividing by zero.
	/// </summary>
	public static float CalInterpPercent(float start,float end,float cur_value)
	{
		if(start == end)
			return 0f;
		return (cur_value - start) / (end-start);
	}
	/// <summary>
	/// The inverse of CalInterpPercent: 10, 20 and 0.5 give 15.
	/// </summary>
	public static float CalInterpValue(float start,float end,float percent)
	{
		return start + percent * (end-start);
	}
	public static int[] ParseIntArray(string[] ss)
	{
		// int.Parse uses the current culture and throws on any bad entry, so one bad token fails
		// the whole array.
		int[] ia = new int[ss.Length];
		for(int i = 0; i < ss.Length; i++)
			ia[i] = int.Parse(ss[i]);
		return ia;
	}
	public static float[] ParseFloatArray(string[] ss)
	{
		float[] fa = new float[ss.Length];
		for(int i = 0; i < ss.Length; i++)
			fa[i] = float.Parse(ss[i], System.Globalization.CultureInfo.InvariantCulture);
		return fa;
	}

	public static string ColorToHexStr(Color c)
	{
		// Each channel is scaled to 0 to 255, truncated and written as two hex digits, and alpha
		// is dropped. For example, r 1, g 0.5 and b 0 give FF7F00.
		return ((int)(c.r*255)).ToString("X2")+
				((int)(c.g*255)).ToString("X2")+
				((int)(c.b*255)).ToString("X2");
	}
	public static string[] ReadTextFileToArray(string path)
	{
		// Looks up the path first, then the same path under Config/.
		TextAsset dataFile = (TextAsset)Resources.Load(path);
		if(dataFile == null)
		{
			dataFile = (TextAsset)Resources.Load("Config/"+path);
		}

		string strContents;		
		
		// Removing every \n and splitting on \r yields one entry per CRLF line. A file that ends
		// in a line break gives a trailing empty entry.
		strContents = dataFile.text.Replace("\n",string.Empty);
		string[] lineArray = strContents.Split('\r');
		
		return lineArray;
	}

	//Unique ID 用DeviceID可取代
	public static string GetUniqueID(string user = "")
	{
		string key = "ID";
		System.Random r = new System.Random();
		DateTime epoc = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
		double timestamp = (DateTime.UtcNow - epoc).TotalSeconds;		
		// Combines the system language, the platform, local clock ticks and a random hex number
		// below 1000000000.
		string uniqueId = Application.systemLanguage + "-" + Application.platform.ToString() + DateTime.Now.Ticks + "-" + string.Format("{0:X}", r.Next(1000000000));
		Debug.Log("Generated Unique ID: " + uniqueId);
		return uniqueId;
	}
	/// <summary>
	/// Separators go only between items: a and b with the default separator give a-b, and an empty
	/// list gives an empty string.
	/// </summary>
	public static string Strings2String(List<string> list, string splitby="-")
	{
		StringBuilder builder = new StringBuilder();
		for(int i= 0; i < list.Count; i++)
		{
			builder.Append(list[i]);
			if(i != list.Count-1)  builder.Append(splitby);
		}
		return builder.ToString();
	}
	public static string Md5(string input)
	{
	    System.Security.Cryptography.MD5 sec = System.Security.Cryptography.MD5.Create();
	    // ASCII encoding turns non-ASCII characters into '?' before hashing. The result is 32
	    // uppercase hex characters.
	    byte[] bt = System.Text.Encoding.ASCII.GetBytes(input);
	    byte[] output = sec.ComputeHash(bt);
	    System.Text.StringBuilder sb = new System.Text.StringBuilder();
	    for(int i = 0; i < output.Length; i++)
	    {
	        sb.Append(output[i].ToString("X2"));
	    }
	    return sb.ToString();
	}

	#region UI component setting
	public static void SetFacebookToComingsoon(UIButton root, string bg_name, string icon_name, string label_name)
	{
		// Only an active button is changed: it is disabled, its background and icon sprites are
		// swapped, and its label text is replaced.
		if(root.gameObject.activeSelf)
		{
			root.isEnabled = false;
			UISprite bg_sprite = UIToolkits.FindChild(root.transform, bg_name).GetComponent<UISprite>();
			UISprite icon_sprite = UIToolkits.FindChild(root.transform, icon_name).GetComponent<UISprite>();
			UILabel label_sprite = UIToolkits.FindChild(root.transform, label_name).GetComponent<UILabel>();
			
			bg_sprite.spriteName = "ButtonBoard_Long_gray";
			icon_sprite.spriteName = "FriendIcon";
			UILocalize local_text = label_sprite.GetComponent<UILocalize>();
			// When a UILocalize is present its key is changed, so later localization refreshes
			// keep the new text. Otherwise the text is set once.
			if(local_text != null)
			{
				
				local_text.key =  "Facebook_Friend";
			}
			else
			{
				label_sprite.text = Localization.Get("Facebook_Friend") ;
			}

		}
	}
	#endregion

	#region PlayerPrefs wrap
	public static void SetPlayerPerfs(string key,int value)
	{
		PlayerPrefs.SetInt(key,value);
	}

	public static int GetPlayerPrefs(string key)
	{
		// A missing key reads as 0, the same as a stored 0.
		return PlayerPrefs.HasKey(key)?PlayerPrefs.GetInt(key):0;
	}


	public static void SetPlayerPerfsIntArray(string key,int[] values)
	{
		if(values == null)
			return ;
		// Stored as a comma list, so {3, 5} becomes 3,5. A null array leaves the existing value
		// untouched.
		PlayerPrefs.SetString(key,ArrayToString<int>(values));
	}

	public static int[] GetPlayerPrefsIntArray(string key)
	{	
		if(PlayerPrefs.HasKey(key) == false)
			return null;
		// Returns null when the key was never set. Empty entries are removed, so an empty stored
		// array reads back as an empty array.
		return Utils.ParseIntArray(PlayerPrefs.GetString(key).Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries));
	}


	public static string ArrayToString<T>(T[] array)
	{
		string log = string.Empty;
		for( int i = 0; i < array.Length; i++ )
		{
			log = log + array[i].ToString() + ",";			
		}
		// Trims the separator left after the last element.
		log = log.TrimEnd( ',' );
		return log;
	}

	#endregion

	#region GameObject / Var 
	public static string GetGameObjectFullPath(GameObject o)
	{
		string outputPath = string.Empty;
		for(Transform item = o.transform; item != null; item = item.parent)
		{
			// Each parent's name is prepended, so a child under Root gives Root/Child/ with a
			// trailing slash.
			outputPath = item.gameObject.name + "/" + outputPath;
		}
		return outputPath;
	}

	/// <summary>
	/// Shuffles a copy and leaves source untouched. It makes 100 passes, and each pass swaps every
	/// index with a random one, which may be itself.
	/// </summary>
	public static List<T> Disorder<T>(List<T> source)
	{
		List<T> finalList = new List<T>();
		var array = source.ToArray();
		
		for (int a = 0; a < 100; a++)
		{
			for (int i = 0; i < array.Length; i++)
			{
				var rand = UnityEngine.Random.Range(0, array.Length);
				Swap(array, i, rand);
			}
		}
		finalList.AddRange(array);
		return finalList;
	}
	
	public static void Swap<T>(T[] array, int indexA, int indexB)
	{
		var temp = array[indexA];
		array[indexA] = array[indexB];
		array[indexB] = temp;
	}
	#endregion
}
