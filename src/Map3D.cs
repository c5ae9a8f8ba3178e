/*
 * Drives a 3D stage-select map. The constructor finds its scene objects by name, and the map keeps
 * a target depth that Update eases a camera rig toward. Taps and vertical drags become stage or
 * friend-list selections, a windmill spin, or depth changes. OnDragStart resets old_position and
 * m_isDragHold, OnDrag accumulates movement, and OnTap ignores the tap once that drag has moved.
 * Fog is recomputed from the rig's depth when the map is shown and on every Update, and switched
 * off on hide. The click callbacks should be set before a matching tap, since OnTap calls them
 * directly.
 */
using UnityEngine;

public class Map3D : MapImplement
{
    /// <summary>
    /// Lower bound for the target depth; the upper bound 3666 is written out in MoveTo, clampZ and
    /// OnDrag.
    /// </summary>
    const int CAMERA_NEAREST = 48;
    Camera m_camera;
    Transform cameraTarget;
    Transform stageBtnsTrans;

    /// <summary>
    /// Depth the camera target eases toward in Update; MoveTo and OnDrag both clamp it to the range
    /// 48 to 3666.
    /// </summary>
    float m_targetZ = 61;
    float freshTime = 2f;

    GameObject m_map3DObj;
    int m_curClickStageNumber = 0;
    int m_curClickFriendList = 0;
    bool m_bBlocked = false;
    GameObject m_baseStageObject;
    GameObject m_baseStoryStageObject;
    bool m_bIsShown = false;
    UIWindow.WindowEffectFinished m_clickStageFunc;
    UIWindow.WindowEffectFinished m_clickFriendListFunc;

    Vector3 old_position = Vector3.zero;
    /// <summary>
    /// Becomes true once any drag step since the last OnDragStart moved more than 2 pixels
    /// vertically, and then suppresses OnTap.
    /// </summary>
    bool m_isDragHold = false;

    Animator mWinmillAnimator;

    /// <summary>
    /// Every lookup is by exact object name, and GameObject.Find returns only active objects, so
    /// these must be active in the scene when the map is built.
    /// </summary>
    public Map3D()
    {
        m_map3DObj = GameObject.Find("Map3D");
        cameraTarget = GameObject.Find("CameraTarget").gameObject.transform;
        stageBtnsTrans = GameObject.Find("StageObjs").gameObject.transform;
        m_camera = GameObject.Find("Camera3D").GetComponent<Camera>();
        m_baseStageObject = GameObject.Find("StageObj");
        m_baseStoryStageObject = GameObject.Find("StoryStageObj");
        mWinmillAnimator = GameObject.Find("mission01_windmill2").GetComponent<Animator>();
    }

    public void SetStageClickFunc(UIWindow.WindowEffectFinished clickFunc)
    {
        m_clickStageFunc = clickFunc;
    }

    /// <summary>
    /// Only the z of pos is used. The rig is placed immediately, with no easing, and the target is
    /// set too so Update holds it there; for example z = 5000 becomes 3666.
    /// </summary>
    public void MoveTo(Vector3 pos)
    {
        float z = pos.z;

        if (z > 3666)
            z = 3666;
        else if (z < CAMERA_NEAREST)
            z = CAMERA_NEAREST;
        m_targetZ = z;

        cameraTarget.LocalPositionZ(m_targetZ);
    }

    /// <summary>
    /// trans is the child named "Stage" plus index + 1, so index 0 gives Stage1. Index 0 reuses and
    /// repositions the scene's base stage object itself. Other indices clone the story template
    /// when the stage type is 5 and the regular template otherwise, and parent the clone under the
    /// button.
    /// </summary>
    public void FindBtn(int index, out Transform trans)
    {
        trans = stageBtnsTrans.Find("Stage" + (index + 1));
        GameObject stageObj = null;
        bool isStoryStage = false;
        if(index != 0)
        {
            if (CapsConfig.StageTypeArray[index] == 5)
            {
                stageObj = Object.Instantiate(m_baseStoryStageObject) as GameObject;
                isStoryStage = true;
            }
            else
            {
                stageObj = Object.Instantiate(m_baseStageObject) as GameObject;
            }
            stageObj.transform.parent = trans;
            stageObj.transform.localRotation = new Quaternion();
            // Renamed so RefreshButton can find it under the button as "StageObj".
            stageObj.name = "StageObj";
        }
        else
        {
            stageObj = m_baseStageObject;
        }    
        // isStoryStage is only set for cloned story stages, so index 0 always gets the regular
        // position.
        stageObj.transform.localPosition = isStoryStage? MapController.Instance.m_storyStagePos :  MapController.Instance.m_stagePos;
        stageObj.transform.localScale = MapController.Instance.m_stageScale;
    }

    public void FindHead(out Transform trans)
    {
        trans = GameObject.Find("HeadObj").gameObject.transform;
    }

    public void ShowMap()
    {
        m_bIsShown = true;
        m_map3DObj.SetActive(true);
        UpdateFog();
    }

    public void HideMap()
    {
        m_bIsShown = false;
        m_map3DObj.SetActive(false);
        RenderSettings.fog = false;
    }

    public bool IsShown()
    {
        return m_bIsShown;
    }

    /// <summary>
    /// Fog is refreshed even during animation or head movement, but easing is skipped then. At 60
    /// fps the lerp factor is about 0.083, so the rig covers roughly 8% of the remaining gap each
    /// frame.
    /// </summary>
    public void Update()
    {
        UpdateFog();
        if (MapController.Instance.CurState == MapState.animation ||
			MapController.Instance.CurState == MapState.headMove)
            return;
        cameraTarget.LocalPositionZ(Mathf.Lerp(cameraTarget.localPosition.z,
               m_targetZ, Time.deltaTime * 5f));
        freshTime -= Time.deltaTime;

        if (freshTime < 0)
            freshTime = 1.0f;

    }

    public int GetClickedStage()
    {
        return m_curClickStageNumber;
    }

    public int GetClickedFriendList()
    {
        return m_curClickFriendList;
    }

    public void SetFriendListClickFunc(UIWindow.WindowEffectFinished f)
    {
        m_clickFriendListFunc = f;
    }

    public void SetClickedStage(int stageNum)
    {
        m_curClickStageNumber = stageNum;
    }

    public void SetStageHighLight(bool enable, int stage)
    {
    }

    public Camera GetCamera()
    {
        // Searches under the rig for a camera, which need not be the same object as m_camera.
        return cameraTarget.GetComponentInChildren<Camera>();
    }

    public Transform GetCameraTarget()
    {
        return cameraTarget;
    }

    public void SetBlockInput(bool val)
    {
        m_bBlocked = val;
    }

    /// <summary>
    /// Same clamp as MoveTo and OnDrag: 10 becomes 48, 4000 becomes 3666.
    /// </summary>
    static public float clampZ(float z)
    {
        if (z < CAMERA_NEAREST)
        {
            return CAMERA_NEAREST;
        }
        else if (z > 3666)
        {
            return 3666;
        }
        else
        {
            return z;
        }
    }

    /// <summary>
    /// Digit count follows the stage number: 1 up to 9, 2 for 10 to 99, and 3 from 100. Label width
    /// is 0.7 + 0.5 * digits, so stage 42 gets 1.7. Type 5 stages keep digits at 1 and therefore
    /// width 1.2.
    /// </summary>
    public void RefreshButton(Transform trans, int index, bool bAvailable, bool isUnlock)
    {
        Transform btn = trans.Find("StageObj");
            int digits = 1;
        int stageIndex = CapsConfig.GetStageNumber(index);
        if(CapsConfig.StageTypeArray[index] != 5)
        {
            if (stageIndex > 9) digits = 2;
            if (stageIndex > 99) digits = 3;
            StageNumber3D number = UIToolkits.FindComponent<StageNumber3D>(btn, "Number");
            if (bAvailable)
            {
                number.gameObject.SetActive(true);
                number.SetStageNumber(stageIndex);
            }
            else
            {
                number.gameObject.SetActive(false);
            }
        }
        else
        {
            MeshAtlas number = UIToolkits.FindComponent<MeshAtlas>(btn, "Number");
            if (bAvailable)
            {
                number.gameObject.SetActive(true);
                number.spriteName = "DairyDigi_" + stageIndex;
            }
            else
            {
                number.gameObject.SetActive(false);
            }
        }
        MeshAtlas icon = btn.FindChild("Point").GetComponent<MeshAtlas>();
        // The collider sits on the button itself, the object named "StageN" that OnTap's raycast
        // identifies.
        Collider collider = trans.GetComponent<Collider>();

        MeshAtlas label = btn.FindChild("labelBg").GetComponent<MeshAtlas>();
        Vector3 labelScale = label.scale;
        labelScale.x = 0.7f + 0.5f * digits;
        label.scale = labelScale;

        if (bAvailable)
        {
            label.gameObject.SetActive(true);

            if (CapsConfig.StageTypeArray[index] == 5)
            {
                icon.spriteName = "MapPoint_DairyNum1";
            }
            else
            {
                // HeadStagePos is compared with index + 1, so it counts stages from 1. The stage
                // holding the head gets the "Cur" icon and the first board.
                if (index == GlobalVars.HeadStagePos - 1)
                {
                    icon.spriteName = "CurMapPoint_Type" + (CapsConfig.StageTypeArray[index]) + "Num1";
                    label.spriteName = "MapPoint_Board1";
                }
                else
                {
                    icon.spriteName = "MapPoint_Type" + (CapsConfig.StageTypeArray[index]) + "Num1";
                    label.spriteName = "MapPoint_Board2";
                }
            }
            
        }
        else
        {
            label.gameObject.SetActive(false);
            // Unlocked but unavailable story stages at index 9 or 19 use a separate disabled
            // sprite. Locked stages of every type show the type 5 not-open sprite.
            if (isUnlock)
            {
                if (CapsConfig.StageTypeArray[index] == 5)
                {
                    {
                        if(index == 9 || index == 19)
                        {
                            icon.spriteName = "MapPoint_DairyDisable";
                        }
                        else
                        {
                            icon.spriteName = "MapPoint_DairyDisable1";
                        }
                    }
                }
                else
                {
                    icon.spriteName = "MapPoint_NotOpen_Type" + (CapsConfig.StageTypeArray[index]);
                }
                
            }
            else
            {
                icon.spriteName = "MapPoint_NotOpen_Type5";
            }
        }
        
        // Unavailable buttons lose their collider, so taps on them are not picked up by OnTap's
        // raycast.
        collider.enabled = bAvailable ? true : false;
    }

    public void OnTap()
    {
		if (MapController.Instance.CurState == MapState.animation ||
			MapController.Instance.CurState == MapState.headMove)
            return;
        // Taps are ignored while the app is blurred, while input is blocked, or after the current
        // gesture dragged.
        if (CapsApplication.Singleton.Blured || m_bBlocked || m_isDragHold)
        {
            return;
        }


        Ray ray = m_camera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        float farClipPlane = float.MaxValue;

        if(Physics.Raycast(ray, out hit, farClipPlane))
        {
            string objectName = hit.collider.gameObject.name;
            // A hit on "Stage12" stores 12, the 1-based number FindBtn puts in button names, then
            // notifies the stage callback.
            if (objectName.Length >= 5 && objectName.Substring(0, 5).Equals("Stage"))
            {
                string curStageString = objectName.Substring(5);
                m_curClickStageNumber = System.Convert.ToInt32(curStageString);
                m_clickStageFunc();
            }
            else if (objectName.IndexOf("FirstFriendIcon3D") > -1)
            {
                // For "FirstFriendIcon3D2", the text after the prefix is "2", which is stored as
                // friend list 2.
                int startIndex = "FirstFriendIcon3D".Length;
                string clickedFriendList = objectName.Substring(startIndex);
                m_curClickFriendList = System.Convert.ToInt32(clickedFriendList);
                m_clickFriendListFunc();
            }
            else if (objectName == "mission01_windmill1")
            {
                OnWindMillTaped();
            }
            else
            {
                // Any other hit object gets an OnTap message, and no receiver is required.
                hit.transform.SendMessage("OnTap", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Each tap adds 25 to the animator speed. The slowdown chain is scheduled only when the speed
    /// is exactly 1, so repeated taps during a spin don't start parallel chains.
    /// </summary>
    void OnWindMillTaped()
    {
        if (mWinmillAnimator != null)
        {
            
            if(mWinmillAnimator.speed == 1)
            {
                Timer.AddDelayFunc(0.25f, SlowDownWinmill);
            }
            mWinmillAnimator.speed += 25;
            // The record is the larger of the old value and speed / 25, truncated; for example
            // speed 26 gives 1.04, which records 1.
            GlobalVars.WindMillRotaion = (int)(mWinmillAnimator.speed / 25 > GlobalVars.WindMillRotaion ? mWinmillAnimator.speed / 25 : GlobalVars.WindMillRotaion);
            // The achievement target is raised when the record exceeds it, and the record is saved
            // on every tap.
            AchiveState state = DataManager.Instance.getAchivementState(AchievementType.WindMill);
            if(GlobalVars.WindMillRotaion > state.m_target)
            {
                state.m_target = GlobalVars.WindMillRotaion;
                state.refreshState(true);
            }
            SaveDataInJson.Instance.SetInt("WindMillRotationSpeed", GlobalVars.WindMillRotaion);
        }
    }

    /// <summary>
    /// Every 0.25 s the speed is multiplied by 0.9 until it is at most 1. From 26 that takes 31
    /// steps, about 7.75 s.
    /// </summary>
    void SlowDownWinmill()
    {
        if (mWinmillAnimator != null)
        {
            mWinmillAnimator.speed *= 0.9f;
            if (mWinmillAnimator.speed > 1f)
            {
                Timer.AddDelayFunc(0.25f, SlowDownWinmill);
            }
            else
            {
                // Snapping to exactly 1 lets the next tap's equality check start a new chain.
                mWinmillAnimator.speed = 1f;
            }
        }
    }

    public void OnDragStart()
    {
		if (MapController.Instance.CurState == MapState.animation ||
			MapController.Instance.CurState == MapState.headMove)
            return;
         // Records the starting pointer so the first OnDrag measures from here.
         old_position = Input.mousePosition;
        m_isDragHold = false;

        
       
    }


    public void OnDrag()
    {
		if (MapController.Instance.CurState == MapState.animation ||
			MapController.Instance.CurState == MapState.headMove)
            return;
        if (CapsApplication.Singleton.Blured || m_bBlocked)
        {
            return;
        }
        else
        {
            Vector3 deltaPosition = Input.mousePosition - old_position;
            // Vertical movement is taken as a fraction of screen height times 320. On a 1080-pixel
            // screen, dragging 54 pixels up gives 16, which lowers the target depth by 16.
            float rate = deltaPosition.y / Screen.height* 160 * 2;
            // The |= keeps the flag set for the rest of the gesture once any single step exceeds 2
            // pixels.
            m_isDragHold |= Mathf.Abs(deltaPosition.y) > 2;
            old_position = Input.mousePosition;
            float tarZ = m_targetZ - rate;
            if(tarZ > 3666)
            {
                tarZ = 3666;
            }
            else if (tarZ < CAMERA_NEAREST)
            {
                tarZ = CAMERA_NEAREST;
            }
            m_targetZ = tarZ;
        }
    }

    void UpdateFog()
    {
        // Uses the rig's current eased depth rather than the target, so the fog changes smoothly
        // during camera motion.
        FogSettingData settingData = FogSettings.GetInterpValue(cameraTarget.localPosition.z, DataManager.Instance.m_fogSettings.mDatas);
        RenderSettings.fog = settingData.enable;
        if(settingData.enable)
        {
            // Fog color is tinted by the scene ambient. When fog is disabled, the other fog
            // settings are left untouched.
            RenderSettings.fogColor = settingData.color * SceneSetting.Instance.m_ambient;
            RenderSettings.fogStartDistance = settingData.fog_start;
            RenderSettings.fogEndDistance = settingData.fog_end;
            SceneSetting.Instance.setFog(settingData);
        }
    }

    /// <summary>
    /// Last requested camera state, starting at "out", so repeated requests for the same state are
    /// ignored.
    /// </summary>
    bool mIsIn = false;

    public void CameraMove(bool is_in, float x_offset = 0)
    {
        if (is_in == mIsIn)
        {
            return;
        }
        mIsIn = is_in;
        var tween_position = m_camera.GetComponent<TweenPosition>();
        if (is_in)
        {
            // x_offset is only used when moving in, as the tween's end x.
            tween_position.to.x = x_offset;
            // The first play sets the tween's direction so that ResetToBeginning rewinds to the
            // start end, and the tween then replays from there. The reverse branch mirrors this.
            tween_position.PlayForward();
            tween_position.ResetToBeginning();
            tween_position.PlayForward();
            SceneSetting.Instance.SetFogOffsetWhenCameraIn();
        }
        else
        {
            tween_position.PlayReverse();
            tween_position.ResetToBeginning();
            tween_position.PlayReverse();
            SceneSetting.Instance.SetFogOffsetWhenCameraOut();
        }
    }
}
