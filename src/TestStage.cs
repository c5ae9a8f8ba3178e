/*
 * Survives scene loads and steps through stages from 35 to GlobalVars.TotalStageCount using fixed
 * waits. Once the map exists, it refills hearts, clicks the stage, unlocks it if needed, presses
 * play, and waits out the scene change. It then skips any visible dialog and returns to the map
 * before moving to the next stage.
 */
using UnityEngine;
using System.Collections;

public class TestStage : MonoBehaviour {
	// Use this for initialization
	void Awake () {
		DontDestroyOnLoad(gameObject);
		StartCoroutine(startTest());
	}

	private IEnumerator startTest(){
		for(int i = 35; i <= GlobalVars.TotalStageCount;){
			if(MapController.Instance != null){
				GlobalVars.HeartCount = 5;
				SaveDataInJson.Instance.DeleteKey("lastSearchTime","ArkEncodingData");
				yield return new WaitForSeconds(1);
				MapController.Instance.OnStageClicked(i);
				yield return new WaitForSeconds(1);
				
				if(UIUnlockStage.Instance.m_isShow){
					// The decrement cancels the i++ at the end of the pass, so after an unlock the
					// same stage is clicked again.
					i--;
					UIUnlockStage.Instance.m_searchPanel.onClickStart();
					yield return new WaitForSeconds(1);
				}
				
				UIWindowManager.Singleton.GetUIWindow<UIStageInfo>().OnPlayClicked();
				yield return new WaitForSeconds(2);
				
				GlobalVars.m_isWinNewLevel = false;
				// Waits frame by frame until the scene switch finishes, before the extra two
				// seconds.
				while(CapsAppLaugher.Instance.IsChangingScene){
					yield return null;
				}
				yield return new WaitForSeconds(2);
				
				UIDialog dia = UIWindowManager.Singleton.GetUIWindow<UIDialog>();
				
				if(dia.Visible){
					dia.onClickSkip();
					yield return new WaitForSeconds(2);
				}
				CapsAppLaugher.Instance.changeSceneToMain(true);
				while(CapsAppLaugher.Instance.IsChangingScene){
					yield return null;
				}
				i++;
			}
			else{
				yield return null;
			}
		}
	}
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
