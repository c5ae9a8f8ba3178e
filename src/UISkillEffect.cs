using UnityEngine;

/// <summary>
/// Banner of the equipped skill that has just fired (SkillManager.IsSkillEffecting): its icon and
/// name; it goes away by itself after m_showTime seconds.
/// </summary>
public class UISkillEffect : UIWindow
{
    public float m_showTime = 1.5f;

    private UISprite m_icon;
    private UILabel m_name;
    private float m_shown;

    public override void OnCreate()
    {
        base.OnCreate();
        m_icon = GetChildComponent<UISprite>("SkillIcon");
        m_name = GetChildComponent<UILabel>("SkillName");
    }

    public void SetData(SkillType skill)
    {
        m_icon.spriteName = "Skill_" + skill.ToString();
        m_name.text = Localization.Get(skill.ToString());
    }

    public override void OnShow()
    {
        base.OnShow();
        m_shown = 0f;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (uiWindowState == UIWindowStateEnum.Show)
        {
            m_shown += Time.unscaledDeltaTime;
            if (m_shown >= m_showTime)
            {
                HideWindow();
            }
        }
    }
}
