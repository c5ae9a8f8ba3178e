/*
 * OnShow rebuilds the list from DataManager's map data each time it opens, so the list follows
 * current progress.
 */
using System.Text;

/// <summary>
/// Lists the titles of the map areas the player has reached, one a line.
/// </summary>
public class UIMemoryBox : UIWindow
{
    private UILabel m_list;

    public override void OnCreate()
    {
        base.OnCreate();
        m_list = GetChildComponent<UILabel>("MemoryText");
        AddChildComponentMouseClick("CloseBtn", OnCloseBtn);
    }

    public override void OnShow()
    {
        base.OnShow();
        StringBuilder text = new StringBuilder();
        MapData[] areas = DataManager.Instance.m_mapDatas.m_datas;
        for (int i = 0; i < areas.Length; i++)
        {
            // The first area is always listed; the others need m_level below AvailabeStageCount,
            // so a count of 20 lists areas up to level 19.
            if (i == 0 || areas[i].m_level < GlobalVars.AvailabeStageCount)
            {
                text.AppendLine(Localization.Get(areas[i].m_title));
            }
        }
        m_list.text = text.ToString();
    }

    public void OnCloseBtn()
    {
        HideWindow();
    }
}
