/*
 * Plays the pre-game buff sequence. flyToTarget gives each bought item an icon slot, a target
 * anchor and a finish callback. Once all three ShowBuffFlag flags are set, Update starts the
 * sequence a single time: it pauses time and touch, then flies each targeted icon in slot order,
 * m_flySpaceTime apart. The callbacks add steps or time or recolor the score, and a color buff
 * triggers SetEatAColor timed to when its icon lands. init resets flags, targets and colors and
 * must run before each new sequence.
 */
using UnityEngine;
using System.Collections;

public class UIBuff : MonoBehaviour {
    public FlyIcon[] m_flyBuffs;
    public UISprite[] m_icons;
    public Transform m_scoreAnchor;
    public Transform m_stepAnchor;
    public Transform m_colorAnchor;
    public Color m_scoreBuffColor;
    public Color m_normalColor;
    public TweenScale m_bgEffect;
    public UILabel m_score;
    public float m_flySpaceTime = 0.5f;

    /// <summary>
    /// Indexed by (int)flag from setCanShowBuff; canShow needs every entry to be true.
    /// </summary>
    bool[] m_canShowFlag = new bool[3];

    /// <summary>
    /// Guards Update so the sequence starts once per init.
    /// </summary>
    bool m_hasShow;
    /// <summary>
    /// Set whenever a slot gets a target; it delays resuming time and touch until the background
    /// effect has played back.
    /// </summary>
    bool m_hasBuff;
    bool m_hasColor;

    /// <summary>
    /// Converts a viewport point through the camera named CameraUI into the color anchor's parent
    /// space, with z flattened, so the color icon flies to that screen spot.
    /// </summary>
    public void setColorPos(Vector3 v)
    {
        Camera c = null;
        foreach (Camera t in Camera.allCameras)
        {
            if (t.name == "CameraUI")
            {
                c = t;
                break;
            }
        }
        v = c.ViewportToWorldPoint(v);
        v = m_colorAnchor.parent.InverseTransformPoint(v);
        v.z = 0;
        m_colorAnchor.localPosition = v;
    }
    int m_x;
    int m_y;
    /// <summary>
    /// Cell passed to SetEatAColor by refreshBlock; Update fills it from the out values of
    /// initItem.
    /// </summary>
    public void setEatColorCell(int x, int y)
    {
        m_x = x;
        m_y = y;
    }

    void refreshBlock()
    {
        GameLogic.Singleton.SetEatAColor(m_x, m_y);
    }

    /// <summary>
    /// Finish callback for the time buff: adds 20 to the game time.
    /// </summary>
    void refreshTime()
    {
        GameLogic.Singleton.AddGameTime(20);
    }
    /// <summary>
    /// Finish callback for the step buff: raises the step limit by 7 and sends the new limit to the
    /// head UI.
    /// </summary>
    void refreshStep()
    {
        GameLogic.Singleton.PlayingStageData.StepLimit += 7;
        UIWindowManager.Singleton.GetUIWindow<UIGameHead>().OnChangeStep(GameLogic.Singleton.PlayingStageData.StepLimit);
    }

    void refreshScore()
    { 
        m_score.color = m_scoreBuffColor;
    }

    public void setCanShowBuff(ShowBuffFlag flag)
    {
        m_canShowFlag[(int)flag] = true;
    }

    public void init()
    {
        m_hasShow = false;
        m_hasBuff = false;
        for (int i = 0; i < m_canShowFlag.Length; i++)
        {
            m_canShowFlag[i] = false;
        }
        m_score.color = m_normalColor;
        m_hasColor = false;
        for (int i = 0; i < m_flyBuffs.Length; i++)
        {
            m_flyBuffs[i].m_target = null;
        }
        m_bgEffect.gameObject.SetActive(false);
    }

    bool canShow()
    {
        for (int i = 0; i < m_canShowFlag.Length; i++)
        {
            if (!m_canShowFlag[i])
            {
                return false;
            }
        }
        return true;
    }

    void Update()
    {
        if (!m_hasShow && canShow())
        {
            int num, line;
            // initItem receives this panel and returns, through out parameters, the cell used
            // later by the color buff.
            Vector3 bornPosition = GameLogic.Singleton.initItem(this, out num, out line);
            if (m_hasBuff)
            {
                // Resets the scale tween to its start before playing, so the background animates
                // forward each time.
                m_bgEffect.PlayForward();
                m_bgEffect.ResetToBeginning();
                m_bgEffect.gameObject.SetActive(true);
                m_bgEffect.Play(true);
            }
            GameLogic.Singleton.PauseTime = true;
            GameLogic.Singleton.PauseTouch = true;
            setEatColorCell(num, line);
            StartCoroutine(startFly());
            if (m_hasColor)
            {
                StartCoroutine(changeColor());
            }
            m_hasShow = true;
        }
    }

    /// <summary>
    /// Waits until the color icon should land: the fly time minus 0.2, plus one spacing for each
    /// targeted slot before it. index counts the targeted slots up to and including the color slot,
    /// starting from zero; with targeted slots 0 and 2 and color in slot 2, index is 1, giving
    /// flyTime - 0.2 + 0.5 at the default spacing.
    /// </summary>
    IEnumerator changeColor()
    {
        float t = m_flyBuffs[0].m_flyTime - 0.2f;
        int index = -1;
        for (int i = 0; i < m_flyBuffs.Length; i++)
        {
            if(m_flyBuffs[i].m_target != null)
            {
                index++;
                if(m_flyBuffs[i].m_target == m_colorAnchor)
                {
                    break;
                }
            }
        }
        t += index * m_flySpaceTime;
        yield return new WaitForSeconds(t);
        refreshBlock();
    }

    /// <summary>
    /// Starts only the targeted icons, waiting one spacing after each. Without buffs, time and
    /// touch resume right after the last launch; with buffs they resume after the background plays
    /// back plus one more spacing.
    /// </summary>
    IEnumerator startFly()
    {
        for (int i = 0; i < m_flyBuffs.Length; i++)
        {
            if (m_flyBuffs[i].m_target != null)
            {
                m_flyBuffs[i].startFly();
                yield return new WaitForSeconds(m_flySpaceTime);
            }
        }
        if (!m_hasBuff)
        {
            GameLogic.Singleton.PauseTime = false;
            GameLogic.Singleton.PauseTouch = false;
        }
        // Added to the spacing already waited after the last launch, this makes one full fly time,
        // so the background reverses as the last icon lands.
        yield return new WaitForSeconds(m_flyBuffs[0].m_flyTime - m_flySpaceTime); 
        m_bgEffect.Play(false);
        yield return new WaitForSeconds(m_flySpaceTime);
        if(m_hasBuff)
        {
            GameLogic.Singleton.PauseTime = false;
            GameLogic.Singleton.PauseTouch = false;
        }
    }

    /// <summary>
    /// Maps a purchased item to slot i's target and callback; any other item returns early with no
    /// target, so startFly skips that slot. The color buff gets no finish callback because
    /// changeColor times its effect, and the slot icon uses the item's enum name as its sprite.
    /// </summary>
    public void flyToTarget(int i, PurchasedItem item)
    {
        Transform target = null;
        m_flyBuffs[i].m_deactiveWhenFinish = true;
        if (item == PurchasedItem.ItemPreGame_AddEatColor)
        {
            target = m_colorAnchor;
             m_hasColor = true;
        }
        else if (item == PurchasedItem.ItemPreGame_PlusStep || item == PurchasedItem.ItemPreGame_PlusTime)
        {
            target = m_stepAnchor;
            if (item == PurchasedItem.ItemPreGame_PlusStep)
            {
                m_flyBuffs[i].m_finishCallback = new System.Action(refreshStep);
            }
            else
            {
                m_flyBuffs[i].m_finishCallback = new System.Action(refreshTime);
            }
        }
        else if (item == PurchasedItem.ItemPreGame_ExtraScore)
        {
            target = m_scoreAnchor;
            m_flyBuffs[i].m_finishCallback = new System.Action(refreshScore);
        }
        else
        {
            return;
        }
        m_icons[i].spriteName = item.ToString();
        m_hasBuff = true;

        m_flyBuffs[i].m_target = target;
    }
}
