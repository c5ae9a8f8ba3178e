/*
 * Shows a timed hint for a purchased item and highlights one of four button groups. The hint text
 * appears once per item until clear empties the record. Each new hint starts a coroutine that
 * fades it out after m_showTime. The button highlight is reapplied on every call. clear resets all
 * four groups.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIItemTip : MonoBehaviour
{
    public UILabel m_label;
    public float m_showTime;
    public ShowSimpleUIEffect m_simpleEffect;

    public UITweener[] m_btn1;
    public UITweener[] m_btn2;
    public UITweener[] m_btn3;
    public UITweener[] m_btn4;
    public GameObject[] m_btn1Anchors;
    public GameObject[] m_btn2Anchors;
    public GameObject[] m_btn3Anchors;
    public GameObject[] m_btn4Anchors;


    List<PurchasedItem> m_showedItems = new List<PurchasedItem>();

	void Awake () 
	{
        // The tip starts inactive and is turned on only by show.
        gameObject.SetActive(false);
	}
	
	void Start () 
	{
		
	}
	
	void Update ()
	{
		
	}

    /// <summary>
    /// This is a linear search of the items already shown since the last clear.
    /// </summary>
    public bool hasShowed(PurchasedItem item)
    {
        for (int i = 0; i < m_showedItems.Count; i++)
        {
            if (item == m_showedItems[i])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// clear lets every item's hint show again. It also rewinds and disables each tween, restores
    /// scale to one and hides every anchor.
    /// </summary>
    public void clear()
    {
        m_showedItems.Clear();
        foreach (UITweener t in m_btn1)
        {
            t.ResetToBeginning();
            t.enabled = false;
            t.transform.localScale = Vector3.one;
        }
        foreach (UITweener t in m_btn2)
        {
            t.ResetToBeginning();
            t.enabled = false;
            t.transform.localScale = Vector3.one;
        }
        foreach (UITweener t in m_btn3)
        {
            t.ResetToBeginning();
            t.enabled = false;
            t.transform.localScale = Vector3.one;
        }
        foreach (UITweener t in m_btn4)
        {
            t.ResetToBeginning();
            t.enabled = false;
            t.transform.localScale = Vector3.one;
        }
        foreach (GameObject go in m_btn1Anchors)
        {
            go.SetActive(false);
        }
        foreach (GameObject go in m_btn2Anchors)
        {
            go.SetActive(false);
        }
        foreach (GameObject go in m_btn3Anchors)
        {
            go.SetActive(false);
        }
        foreach (GameObject go in m_btn4Anchors)
        {
            go.SetActive(false);
        }
    }

    public void show(string text, PurchasedItem item,int btn)
    {
        DataItem dataItem = DataManager.Instance.getItemFromPurchase(item);
        // Items locked at the current stage return at once, with neither text nor highlight.
        if (!DataManager.Instance.m_toturialDB.isUnlock(dataItem.m_id, GlobalVars.CurStageNum))
        {
            return;
        }
        // An already shown item skips the text and timer but still falls through to highlight its
        // buttons.
        if (!hasShowed(item))
        {
            gameObject.SetActive(true);
            m_label.text = Localization.Get(text);
            m_simpleEffect.ShowEffect();
            m_showedItems.Add(item);
            StartCoroutine(startHide());
        }

        // A btn of 1 selects group two, 2 selects group three and 3 selects group four; any other
        // value, including 0, keeps group one.
        UITweener[] tweens=m_btn1;
        GameObject[] anchors = m_btn1Anchors;
        if (btn == 1)
        {
            tweens = m_btn2;
            anchors = m_btn2Anchors;
        }
        else if (btn == 2)
        {
            tweens = m_btn3;
            anchors = m_btn3Anchors;
        }
        else if (btn == 3)
        {
            tweens = m_btn4;
            anchors = m_btn4Anchors;
        }

        for (int i = 0; i < tweens.Length; i++)
        {
            tweens[i].enabled = true;
        }
        foreach (GameObject go in anchors)
        {
            go.SetActive(true);
        }
    }

    /// <summary>
    /// After m_showTime seconds the tip hides, even if another hint appeared meanwhile.
    /// </summary>
    IEnumerator startHide()
    {
        yield return new WaitForSeconds(m_showTime);
        hide();
    }

    public void hide()
    {
        m_simpleEffect.HideEffect(hideFinish);
    }

    void hideFinish()
    {
        gameObject.SetActive(false);
    }
    public void onClick()
    {
        hide();
    }
}
