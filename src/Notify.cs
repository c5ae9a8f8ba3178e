/*
 * Schedules and cancels local notifications through ArcPlatform_Android, gated by an enable flag
 * kept in PlayerPrefs and mirrored in the component's enabled state. Awake registers the static
 * instance, clears pending notifications and loads the flag, which defaults to on. When the app
 * pauses or quits, notifications are rescheduled; when it resumes they are cancelled. Scheduling
 * sends four parallel dash-joined lists (delays, ids, titles, contents), and cancelling sends the
 * same ids 0 to 3 with titles and contents.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class Notify : MonoBehaviour 
{
	/// <summary>
	/// PlayerPrefs key; the flag is stored as 1 or 0.
	/// </summary>
	private string PLAYER_PREFS_NOTIFY_ENABLE = "NotifyEnable";
	
	/// <summary>
	/// Prefix for localization keys. SetAllNotify sets it when ZalsaRixSDK is enabled, and
	/// CancelAllNotify reads the same field.
	/// </summary>
	private string mPre = string.Empty;
	
	public static Notify mInstance = null;
	
	/// <summary>
	/// The setter persists the flag and always cancels first. It reschedules only when enabling, so
	/// turning it off leaves nothing pending.
	/// </summary>
	public bool mIsEnable
	{
		get
		{
			return enabled;
		}
		set
		{
			enabled = value;
			
			PlayerPrefs.SetInt(PLAYER_PREFS_NOTIFY_ENABLE, (enabled)?1:0);
			
			CancelAllNotify();
			
			if (enabled)
			{
				SetAllNotify();	
			}
		}
	}
	
	void Awake()
	{
		mInstance = this;
		
		Init();
	}
	
	public void Init()
	{
		CancelAllNotify();
		
		// On first run the flag is created as on.
		if (!PlayerPrefs.HasKey(PLAYER_PREFS_NOTIFY_ENABLE))
		{
			PlayerPrefs.SetInt(PLAYER_PREFS_NOTIFY_ENABLE, 1);
		}
		
		enabled = (PlayerPrefs.GetInt(PLAYER_PREFS_NOTIFY_ENABLE)==1);
	}
	
	void OnApplicationQuit()
	{
		if (enabled)
		{
			CancelAllNotify();
			
			SetAllNotify();
		}
		
		
	}
	
	/// <summary>
	/// A true pauseStatus means going to the background. A false one means returning, so pending
	/// notifications are cleared while the game is open.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus && enabled)
		{
			CancelAllNotify();
			
			SetAllNotify();
		}
		else
		{
			CancelAllNotify();
		}
	}
	
	
	public void SetAllNotify()
	{
		if(ZalsaRixSDK.IsEnable()) {
			mPre = "Zalsarix";
		}
		
		List<string> times = new List<string>();
		List<string> ids = new List<string>();
		List<string> titles = new List<string>();
		List<string> contents = new List<string>();
		//心
		int left = GlobalVars.MaxHeartCount - GlobalVars.HeartCount;
		if (left > 0)
		{
			TimeSpan ts = LoginManager.Instance.ServerTime.Subtract(GlobalVars.GetHeartTime);
			int first = CapsConfig.Instance.GetHeartInterval-(int)(ts.TotalSeconds) + (left-1)*CapsConfig.Instance.GetHeartInterval;
			
			string title = Localization.Get(mPre + "Notifacation_Title");
			string cont = Localization.Get(mPre + "Notifacation_Heartfull");
				
			// If no time is left, no heart notification is added.
			if (first > 0)
			{
				times.Add(first.ToString());
				
				titles.Add(title);
				contents.Add(cont);
				ids.Add("0");
			}
		}
		
		// Retention reminders with ids 1 to 3. For example, 72 h becomes 259200 s.
		int[] RetentionHours = new int[]{72, 168, 336};
		string titleR = Localization.Get(mPre + "Notifacation_Title");
		string contentR = Localization.Get(mPre + "Notifacation_Retention");
		
		
		for (int i=0; i<RetentionHours.Length; i++)
		{
			int seconds = (RetentionHours[i])*3600;
			times.Add(seconds.ToString());
			
			titles.Add(titleR);
			contents.Add(contentR);
			ids.Add((i+1).ToString());
		}
		
		
		// Position i in each of the four lists describes one notification, so the lists must stay
		// equal in length and order.
		ArcPlatform_Android.setNotify(Utils.Strings2String(times, "-"),
										Utils.Strings2String(ids, "-"), 
										Utils.Strings2String(titles, "-"),
										Utils.Strings2String(contents, "-"));
	}
	
	public void CancelAllNotify()
	{
		
		// Uses the same ids 0 to 3 as SetAllNotify, without delays.
		List<string> ids = new List<string>();
		List<string> titles = new List<string>();
		List<string> contents = new List<string>();
		
		string title0 = Localization.Get(mPre + "Notifacation_Title");
		string cont0 = Localization.Get(mPre + "Notifacation_Heartfull");
		titles.Add(title0);
		contents.Add(cont0);
		ids.Add("0");
		
		int[] RetentionHours = new int[]{72, 168, 336};
		string titleR = Localization.Get(mPre + "Notifacation_Title");
		string contentR = Localization.Get(mPre + "Notifacation_Retention");
		
		for (int i=0; i<RetentionHours.Length; i++)
		{
			titles.Add(titleR);
			contents.Add(contentR);
			ids.Add((i+1).ToString());
		}
		
		ArcPlatform_Android.cancelNotify(Utils.Strings2String(ids, "-"), 
										Utils.Strings2String(titles, "-"), 
										Utils.Strings2String(contents, "-"));		
		
	}
	
}
