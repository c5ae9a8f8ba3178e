/*
 * Pools UISprite clones of a "FlyEffect" scene template and plays each one as a TweenPosition
 * flight between two points. AddFlyEffect takes a sprite from the free list or clones the
 * template, starts the tween and records an expiry in real time; Update hides expired effects and
 * moves them back to the free list. The class is not a MonoBehaviour, so its single instance must
 * be constructed once and its Update called by its owner every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public enum FlyEffectCase
{
    DIRECT,
    ZIGZAG
}

public class FlyEffectData
{
    public UISprite sprite;
    public TweenPosition posTweener;
    public float lifeEndTime;
}

public class FlyEffectManager
{
    public static FlyEffectManager Singleton
    {
        get;
        private set;
    }

    /// <summary>
    /// A second construction throws, so Singleton keeps pointing at the first instance.
    /// </summary>
    public FlyEffectManager()
    {
        if (Singleton == null)
        {
            Singleton = this;
            OnCreate();
        }
        else
        {
            throw new System.Exception();
        }
    }

    /// <summary>
    /// Recycles at most one expired effect per call, so a burst of expiries drains over several
    /// frames.
    /// </summary>
    public void Update()
    {
        foreach (FlyEffectData data in m_effectList)
        {
            if (Timer.GetRealTimeSinceStartUp() > data.lifeEndTime)
            {
                m_freeEffectList.AddLast(data);
                data.sprite.gameObject.SetActive(false);
                m_effectList.Remove(data);
                // foreach循环内删除这个Collection元素后，需要跳出循环，否则会由"循环变更"异常。
                // 原因是foreach循环内部依然用有保存的元素有效性; 
                break;
            }
        }
    }

    public void OnCreate()
    {
        m_effectSample = GameObject.Find("FlyEffect");
    }

    /// <summary>
    /// Free effects are reused from the end of the list; new clones sit under the template's parent
    /// at unit scale.
    /// </summary>
    FlyEffectData GetFreeFlyEffect()
    {
        if (m_freeEffectList.Count != 0)
        {
            FlyEffectData ret = m_freeEffectList.Last.Value;
            m_freeEffectList.RemoveLast();
            return ret;
        }
        else
        {
            FlyEffectData data = new FlyEffectData();
            GameObject go = Object.Instantiate(m_effectSample) as GameObject;
            go.transform.parent = m_effectSample.transform.parent;
            go.transform.localScale = Vector3.one;
            data.sprite = go.GetComponent<UISprite>();
            data.posTweener = go.GetComponent<TweenPosition>();
            return data;
        }
    }

    public void AddFlyEffect(FlyEffectCase flyCase, string name, Vector2 from, Vector2 to, float duration)
    {
        if (flyCase == FlyEffectCase.DIRECT)
        {
            FlyEffectData effectData = GetFreeFlyEffect();
            effectData.sprite.gameObject.SetActive(true);
            effectData.sprite.spriteName = name;
            effectData.posTweener.from = from;
            effectData.posTweener.to = to;
            effectData.posTweener.ResetToBeginning();
            effectData.posTweener.Play(true);
            effectData.posTweener.duration = duration;
            // Expiry is start time plus duration; e.g. a 0.5 s flight started at 10 s is recycled
            // once real time passes 10.5.
            effectData.lifeEndTime = Timer.GetRealTimeSinceStartUp() + duration;
            m_effectList.AddLast(effectData);
        }
    }


    GameObject m_effectSample = null;

    LinkedList<FlyEffectData> m_effectList = new LinkedList<FlyEffectData>();
    LinkedList<FlyEffectData> m_freeEffectList = new LinkedList<FlyEffectData>();
}
