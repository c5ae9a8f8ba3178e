/*
 * Implements MapImplement on top of an NGUI window. FindBtn clones the hidden template once for
 * each stage index, and RefreshButton then sets each clone's number, sprite and enabled state.
 * MoveTo only records a target, and the interface Update eases MapRoot toward it frame by frame.
 * Stage taps go through OnStageBtnClicked, which checks the SetBlockInput flag, stores the stage
 * and calls the function given to SetStageClickFunc, so that function must be set before the first
 * tap. The friend list click function and index are only stored and read back here.
 */
using UnityEngine;

/// <summary>
/// The flat map, used when GlobalVars.Use3DMap is off. Stage buttons are copies of the "StageBtn"
/// template stacked upwards in "MapRoot"; MoveTo scrolls MapRoot so the given point comes to the
/// centre. A tap on a stage button records the stage and calls the stage click function.
/// </summary>
public class UIMap : UIWindow, MapImplement
{
    /// <summary>
    /// Vertical gap in UI units between consecutive stage buttons; with the default 150, index 3
    /// sits at y = 450.
    /// </summary>
    public float m_stageSpace = 150f;

    private Transform m_mapRoot;
    private GameObject m_stageBtn;
    private Transform m_head;
    private Camera m_camera;
    /// <summary>
    /// Starts at MapRoot's own position, so the map stays put until MoveTo is called.
    /// </summary>
    private Vector3 m_targetPos;
    private bool m_blockInput;
    private int m_clickedStage;
    private int m_clickedFriendList;
    private UIWindow.WindowEffectFinished m_stageClickFunc;
    private UIWindow.WindowEffectFinished m_friendListClickFunc;

    public override void OnCreate()
    {
        base.OnCreate();
        m_mapRoot = GetChildComponent<Transform>("MapRoot");
        m_stageBtn = GetChildComponent<Transform>("StageBtn").gameObject;
        // The template stays inactive so only its clones show; FindBtn activates each clone.
        m_stageBtn.SetActive(false);
        m_head = GetChildComponent<Transform>("Head");
        m_camera = GetChildComponent<Camera>("MapCamera");
        m_targetPos = m_mapRoot.localPosition;
    }

    public void SetBlockInput(bool val)
    {
        m_blockInput = val;
    }

    public void MoveTo(Vector3 pos)
    {
        // Negated because the root moves opposite to the point: centring (300, 900) sends MapRoot
        // to (-300, -900). Keeping z leaves the depth unchanged.
        m_targetPos = new Vector3(-pos.x, -pos.y, m_mapRoot.localPosition.z);
    }

    public void RefreshButton(Transform trans, int index, bool bAvailable, bool isUnlock)
    {
        UISprite icon = UIToolkits.FindComponent<UISprite>(trans, "Point");
        UILabel number = UIToolkits.FindComponent<UILabel>(trans, "Number");
        number.gameObject.SetActive(bAvailable);
        // The number is written even while hidden, so it is already correct once the stage becomes
        // available.
        number.text = CapsConfig.GetStageNumber(index).ToString();
        if (bAvailable)
        {
            // The index just below GlobalVars.HeadStagePos gets the "Cur" sprite; with
            // HeadStagePos 5 that is index 4, the button "Stage5". The name is the prefix, the
            // type from StageTypeArray, then "Num1".
            icon.spriteName = (index == GlobalVars.HeadStagePos - 1 ? "CurMapPoint_Type" : "MapPoint_Type") + CapsConfig.StageTypeArray[index] + "Num1";
        }
        else
        {
            // A locked stage that isn't unlocked shows type 5 instead of its own type.
            icon.spriteName = "MapPoint_NotOpen_Type" + (isUnlock ? CapsConfig.StageTypeArray[index] : 5);
        }
        trans.GetComponent<UIButton>().isEnabled = bAvailable;
    }

    public void FindBtn(int index, out Transform trans)
    {
        GameObject btn = NGUITools.AddChild(m_mapRoot.gameObject, m_stageBtn);
        // The one-based name is what SetStageHighLight looks up through m_mapRoot.Find.
        btn.name = "Stage" + (index + 1);
        btn.transform.localPosition = new Vector3(0, index * m_stageSpace, 0);
        btn.SetActive(true);
        // A local copy, so each lambda captures its own fixed one-based stage number.
        int stage = index + 1;
        UIToolkits.AddChildComponentMouseClick(btn, () => { OnStageBtnClicked(stage); });
        trans = btn.transform;
    }

    public void FindHead(out Transform trans)
    {
        trans = m_head;
    }

    public void ShowMap()
    {
        ShowWindow();
    }

    public void HideMap()
    {
        HideWindow();
    }

    public bool IsShown()
    {
        return Visible;
    }

    public void SetClickedStage(int stageNum)
    {
        m_clickedStage = stageNum;
    }

    public int GetClickedStage()
    {
        return m_clickedStage;
    }

    public void SetStageClickFunc(UIWindow.WindowEffectFinished clickFunc)
    {
        m_stageClickFunc = clickFunc;
    }

    public void SetStageHighLight(bool enable, int stage)
    {
        // Works only for a stage whose button FindBtn has already created.
        Transform highLight = UIToolkits.FindChild(m_mapRoot.Find("Stage" + stage), "HighLight");
        highLight.gameObject.SetActive(enable);
    }

    public Camera GetCamera()
    {
        return m_camera;
    }

    public Transform GetCameraTarget()
    {
        return m_mapRoot;
    }

    public int GetClickedFriendList()
    {
        return m_clickedFriendList;
    }

    public void SetFriendListClickFunc(UIWindow.WindowEffectFinished clickFunc)
    {
        m_friendListClickFunc = clickFunc;
    }

    // Explicit, so the engine does not take it for the MonoBehaviour Update; MapController calls it.
    void MapImplement.Update()
    {
        // Each frame covers deltaTime*5 of the remaining distance, about 8% at 60 fps, so the
        // scroll slows as it nears the target.
        m_mapRoot.localPosition = Vector3.Lerp(m_mapRoot.localPosition, m_targetPos, Time.deltaTime * 5f);
    }

    private void OnStageBtnClicked(int stage)
    {
        // Blocked taps are dropped without recording the stage.
        if (m_blockInput)
        {
            return;
        }
        m_clickedStage = stage;
        m_stageClickFunc();
    }
}
