using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Story dialog of a stage (a DialogEvent of its stage file): the dialog group's lines one after
/// another, a tap for the next, skip to end it. Group g's lines are the localized texts
/// "Dialog{g}_1", "Dialog{g}_2" ... up to the first missing one, each "Speaker: text"; the
/// speaker's picture is "Character/Speaker", the first speaker of the group stands on the left, the
/// next on the right, and the one speaking is lit. A line without a speaker is told with both
/// pictures dimmed.
/// </summary>
public class UIDialog : UIWindow
{
    /// <summary>
    /// Height every character picture is shown at.
    /// </summary>
    const float CharacterHeight = 400f;

    private UITexture m_back;
    private UITexture m_headLeft;
    private UITexture m_headRight;
    private UILabel m_text;
    private List<DialogData> m_lines = new List<DialogData>();
    private int m_line;
    private WindowEffectFinished m_onFinished;

    /// <summary>
    /// Scale that shows the picture at spritePath at the height every character has.
    /// </summary>
    public static float getCharacterScale(string spritePath)
    {
        Texture2D tex = Resources.Load<Texture2D>(spritePath);
        return CharacterHeight / tex.height;
    }

    public override void OnCreate()
    {
        base.OnCreate();
        m_back = GetChildComponent<UITexture>("DialogBack");
        m_headLeft = GetChildComponent<UITexture>("HeadLeft");
        m_headRight = GetChildComponent<UITexture>("HeadRight");
        m_text = GetChildComponent<UILabel>("DialogText");
        AddChildComponentMouseClick("DialogNextBtn", onClickNext);
        AddChildComponentMouseClick("DialogSkipBtn", onClickSkip);
    }

    /// <summary>
    /// Plays the dialog, then onFinished; a group without lines goes straight to onFinished.
    /// </summary>
    public void ShowDialog(DialogEvent dialog, WindowEffectFinished onFinished)
    {
        m_lines = LoadLines(dialog.dialogGroupNum);
        m_onFinished = onFinished;
        if (m_lines.Count == 0)
        {
            EndDialog();
            return;
        }
        m_back.mainTexture = Resources.Load<Texture2D>(dialog.backPic);
        m_line = 0;
        ShowWindow();
        ShowLine();
    }

    private static List<DialogData> LoadLines(int group)
    {
        List<DialogData> lines = new List<DialogData>();
        string left = string.Empty;
        string right = string.Empty;
        for (int i = 1; ; i++)
        {
            string key = "Dialog" + group + "_" + i;
            string text = Localization.Get(key);
            if (text == key)
            {
                break;
            }
            DialogData line = new DialogData();
            line.activeHead = ActiveHead.None;
            line.content = text;
            int colon = text.IndexOf(':');
            if (colon > 0)
            {
                string head = "Character/" + text.Substring(0, colon).Trim();
                line.content = text.Substring(colon + 1).Trim();
                if (left == string.Empty || left == head)
                {
                    left = head;
                    line.activeHead = ActiveHead.Left;
                }
                else
                {
                    right = head;
                    line.activeHead = ActiveHead.Right;
                }
            }
            line.headLeft = left;
            line.headRight = right;
            lines.Add(line);
        }
        return lines;
    }

    private void ShowLine()
    {
        DialogData line = m_lines[m_line];
        ShowHead(m_headLeft, line.headLeft, line.activeHead == ActiveHead.Left || line.activeHead == ActiveHead.Both);
        ShowHead(m_headRight, line.headRight, line.activeHead == ActiveHead.Right || line.activeHead == ActiveHead.Both);
        m_text.text = line.content;
    }

    private void ShowHead(UITexture head, string picture, bool active)
    {
        head.gameObject.SetActive(picture != string.Empty);
        if (picture == string.Empty)
        {
            return;
        }
        Texture2D tex = Resources.Load<Texture2D>(picture);
        float scale = getCharacterScale(picture);
        head.mainTexture = tex;
        head.SetDimensions((int)(scale * tex.width), (int)(scale * tex.height));
        head.color = active ? Color.white : Color.gray;
    }

    public void onClickNext()
    {
        m_line++;
        if (m_line >= m_lines.Count)
        {
            EndDialog();
            return;
        }
        ShowLine();
    }

    public void onClickSkip()
    {
        EndDialog();
    }

    private void EndDialog()
    {
        HideWindow();
        WindowEffectFinished onFinished = m_onFinished;
        m_onFinished = null;
        if (onFinished != null)
        {
            onFinished();
        }
    }
}
