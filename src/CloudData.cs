/*
 * Wraps cloud KiiObjects for a level result, a player's overall progress, an achievement case and
 * a social friend. Each wrapper copies the stored keys into typed properties when constructed, and
 * writes them back before an asynchronous Save. When a level save succeeds, it pushes newer
 * unlocked-stage counts and per-stage arrays from GlobalVars into CloudStore.Instance.Progress and
 * saves that as well. Progress keeps its per-stage stars and scores as comma-joined strings. The
 * remaining classes are plain records for announcements, versions and remote settings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CloudData {
	public CloudData ()
	{
	}
	public string Name{ get; set;}
		
	public int MyProperty{ get; set;}
}


public class CloudLevelData {

	private KiiCorp.Cloud.Storage.KiiObject m_gamedata;

	public CloudLevelData(KiiCorp.Cloud.Storage.KiiObject data)
	{
		m_gamedata = data;

		Level = Convert.ToInt32 (data["Level"]);
		Score = Convert.ToInt32 (data["Score"]);
		Star = Convert.ToInt32 (data["StarNum"]);
		UserNumAccount = data["userAccount"].ToString();
		// Name comes from the current CloudStore user, not from the stored object.
		Name = CloudStore.Instance.UserName;
	}
	public int Level{ get; set;}

	public int Star{ get; set;}

	public int Score{ get; set;}

	public string UserNumAccount{ get; set;}

	public bool LocalUser{ get; set;}

	public string Name{ get ; set;}

	public string PlatformId{ get;set;}

	public string DisplayName {get;set;}

	/// <summary>
	/// Copies the properties back onto the wrapped object under the same keys the constructor
	/// reads, so the two must agree on key names.
	/// </summary>
	public void  Save()
	{
		m_gamedata["Score"] = Score;
		m_gamedata["StarNum"] = Star;
		m_gamedata["Level"] = Level;
		m_gamedata["userAccount"] = UserNumAccount;

		m_gamedata.Save ((data ,err)=>{
			if(err != null){
				Debug.LogError(err);
				return;
			}
			Debug.Log("[kiicloud]Save Level ["+Level+"]  star["+Star+"]  score["+Score+"]");

			// Once the save succeeds, progress that lags the local unlocked count (for example 5
			// against 7) takes 7 plus the local star and score arrays and is saved; otherwise it
			// is left alone.
			if(CloudStore.Instance.Progress.AvailabeLevel<GlobalVars.AvailabeStageCount)
			{
				CloudStore.Instance.Progress.AvailabeLevel = GlobalVars.AvailabeStageCount;
				CloudStore.Instance.Progress.Star = GlobalVars.StageStarArray;
				CloudStore.Instance.Progress.Score = GlobalVars.StageScoreArray;
				CloudStore.Instance.Progress.Save();
			}
		});
	}
}

public class CloudProgressData
{
	private KiiCorp.Cloud.Storage.KiiObject m_gameProgress ;

	public CloudProgressData(KiiCorp.Cloud.Storage.KiiObject progressData)
	{
		m_gameProgress = progressData;
		UserNumAccount = progressData["userAccount"].ToString();
		
		string[] ss = null;
		string star = string.Empty;
		string score = string.Empty;
		AvailabeLevel = Convert.ToInt32(progressData["AvailabeLevel"]);
		star = progressData["Star"].ToString();
		// Per-stage stars are stored as one comma-joined string, so "3,2,0" becomes [3,2,0].
		ss =  star.Split(',') ; 
		Star = LoadIntArray(ss,Star);

		// Scores live under the key "Scroe", which Save also writes.
		score = progressData["Scroe"].ToString();
		ss = score.Split(',');
		Score = LoadIntArray(ss, Score);
		// TotalStar is read as stored, not summed from Star.
		TotalStar  = Convert.ToInt32( progressData["TotalStar"].ToString() );


		Debug.Log ("[kiicloud] Load progress data success! AvailabeLevel:"+AvailabeLevel+"  Star:"+star+"  Score:"+score);
	}

	/// <summary>
	/// Ignores the array passed in and returns a new one sized to the split parts; an empty stored
	/// string splits into one empty part, which Convert.ToInt32 rejects with a FormatException.
	/// </summary>
	private int[] LoadIntArray(string[] progress,int[] fillField)
	{
		fillField = new int[progress.Length];
		for (int j = 0; j < progress.Length; j++) {
			fillField[j] = Convert.ToInt32(progress[j]);
		}
		return fillField;
	}

	private static KiiCorp.Cloud.Storage.KiiObjectCallback kj ;
	public void Save()
	{
		m_gameProgress["AvailabeLevel"] = AvailabeLevel;
		m_gameProgress["TotalStar"] = TotalStar;
		SetStarAndScore("Star","Scroe",Star,Score);

		m_gameProgress.Save(  (data,err) =>{

			if(err != null){
				Debug.LogError(err);
			}
			else
			{
				Debug.Log("[kiicloud]Game Progress sync complete!");
			}});

	}

	/// <summary>
	/// Joins each array with commas placed only between elements, so [3,2,0] gives "3,2,0" and an
	/// empty array gives an empty string.
	/// </summary>
	private void SetStarAndScore(string starName,string scoreName, int[]star,int[]score)
	{
		string progress = string.Empty;
		foreach(var s in star)
		{
			if(progress.Length > 0)
				progress +=",";
			progress+=s;
		}
		m_gameProgress[starName] = progress.ToString();
		
		progress = string.Empty;
		foreach(var s in score)
		{
			if(progress.Length > 0)
				progress +=",";
			progress+=s;
		}
		m_gameProgress[ scoreName  ] = progress.ToString(); 
	}

	public string UserNumAccount{ get; set;}

	public int AvailabeLevel{ get; set;}
	
	public int TotalStar{ get; set;}
	
	public int[] Star{ get; set;}
	
	public int[] Score{ get; set;}
}

public class CloudArchivementData
{
	private KiiCorp.Cloud.Storage.KiiObject m_archivement ;
	public CloudArchivementData (){}

	public CloudArchivementData (KiiCorp.Cloud.Storage.KiiObject data){
		m_archivement = data;
		
		CaseName = data["caseName"].ToString();
		CurrentLevel = Convert.ToInt32 ( data["currentLevel"].ToString());
	}

	public string CaseName{ get; set;}
	public int CurrentLevel{ get; set;}

	/// <summary>
	/// callback runs only after a successful save; on error the error is logged and callback is
	/// skipped.
	/// </summary>
	public void  Save(Action callback = null)
	{
		m_archivement["caseName"] = CaseName;
		m_archivement["currentLevel"] = CurrentLevel;

		m_archivement.Save ((data ,err)=>{
			
			if(err != null){
				Debug.LogError(err);
			}
			else{
				if(callback!=null)
					callback();
				Debug.Log("[kiicloud] Archivement: "+CaseName+" Level: "+CurrentLevel+" saved!");
			}
			
		});
	}
}

public class CloudSocialUserData
{
	private KiiCorp.Cloud.Storage.KiiObject  m_platformFriend ;
	public CloudSocialUserData (){}

	public CloudSocialUserData (KiiCorp.Cloud.Storage.KiiObject data){
		m_platformFriend = data;

		UserNumAccount = data["userAccount"].ToString();
		PlatformId = data["platformId"].ToString();
		DisplayName = data["displayName"].ToString();
	}

	public string UserNumAccount{ get; set;}

	public string PlatformId{ get; set;}

	public string DisplayName{ get; set;}
}

public class CloudSocialPlatformData
{
	public CloudSocialPlatformData (){}	
	public string PlatformId{ get; set;}
	
	public string Name{ get; set;}


}

//活动公告
public class ActivityItem
{
	public ActivityItem() { }

	public DateTime StartDate { get; set;}

	public DateTime EndDate { get; set;}

	public string Name { get; set; }
}

//公告
public class NoticeItem
{
	public NoticeItem() { }

	public	DateTime StartDate{ get; set; }
	public	DateTime EndDate{ get; set; }
	
	public	string Name{ get; set; }
	public	string LowVersion{ get; set; }
	public	string DialogType{ get; set; }
	public	string DialogContent{ get; set; }
	public	string OKType{ get; set; }
	public	string OKContent{ get; set; }
	public	int IsDebug { get; set; }
}
//版本
public class GameVersion
{
	public GameVersion() { }
	
	public	string LowVersion { get; set; }
	public	string LatestVersion { get; set; }
	public	string LatestVersionToShow { get; set; }
	public	string UpdateContent { get; set; }

	public	int ConfigVersion { get; set; } 
	public	int ConfigGameMinVersion { get; set; } 

	public	string UpgradeUrl { get; set; }
}

//配置表
public class CloudConfig{
	public CloudConfig(){
		// Map is created empty here and cannot be replaced from outside, only filled.
		Map = new Dictionary<string, string> ();
	}
	
	public Dictionary<string,string> Map{get;private set;}


}
