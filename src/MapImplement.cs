/*
 * Contract for a map screen: it blocks input, moves to a position, shows and hides itself and
 * reports whether it is shown, finds and refreshes stage buttons and the head marker through out
 * parameters, records the clicked stage and friend list with their click callbacks, exposes its
 * camera and target, and has an Update method.
 */
using UnityEngine;



public interface MapImplement
{
	void SetBlockInput ( bool val);
	void MoveTo (Vector3 pos) ;
	void RefreshButton (Transform trans, int index , bool bAvailable ,bool isUnlock);

	void FindBtn ( int index , out Transform trans);
	void FindHead(out Transform trans);

	void ShowMap () ;
	void HideMap () ;
	bool IsShown ();

	void SetClickedStage ( int stageNum );
	int GetClickedStage ();
	void SetStageClickFunc ( UIWindow.WindowEffectFinished clickFunc) ;
	void SetStageHighLight( bool  enable , int stage) ;
	
	Camera GetCamera ();
	Transform GetCameraTarget();

	int GetClickedFriendList ();
	void SetFriendListClickFunc ( UIWindow.WindowEffectFinished clickFunc) ;

	void Update ();
}
