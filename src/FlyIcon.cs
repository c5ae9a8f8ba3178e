/*
 * Plays a set of UITweener tweens that move an icon to or from a target transform, then hides the
 * icon once m_flyTime has passed. Awake calls InIt, which caches the transform and deactivates the
 * object. startFly reactivates it, writes the target position into each TweenPosition or
 * TweenCurve as the start or end point, restarts every tween, and begins a countdown that Update
 * runs on unscaled time.
 */
using System;
using UnityEngine;

public class FlyIcon : MonoBehaviour
{

    public Transform m_target;
    public UITweener[] m_tweens;
    public bool m_deactiveWhenFinish = true;
    public float m_flyTime;
    public bool m_fromTarget;
    public bool m_differentCamera;
    public string m_selfCamera;
    public string m_targetCamera;
    private Transform m_tran;
    /// <summary>
    /// True between startFly and the end of the countdown.
    /// </summary>
    private bool m_shouldStartStop;
    private float m_countDownTime;
    public Action m_finishCallback;
    void Awake()
    {
        InIt();
    }

    void Start()
    {

    }

    void Update()
    {

        if (m_shouldStartStop)
        {
            m_countDownTime -= Time.unscaledDeltaTime;
            if (m_countDownTime <= 0)
            {
                m_shouldStartStop = false;
                // When m_deactiveWhenFinish is false, the countdown ends without hiding the object
                // or calling m_finishCallback.
                if (m_deactiveWhenFinish)
                {
                    gameObject.SetActive(false);
                    if (m_finishCallback != null)
                    {
                        m_finishCallback();
                    }
                    // Cleared after use, so an assigned callback runs at most once.
                    m_finishCallback = null;
                }
            }
        }
    }

    /// <summary>
    /// Cameras are matched by name among Camera.allCameras, and a later match overwrites an earlier
    /// one. The target's world position goes through the target camera's viewport into the self
    /// camera's world space; an unmatched name leaves a null camera and the call throws.
    /// </summary>
    public Vector3 changeCamera()
    {
        Camera self = null;
        Camera target = null;
        for (int i = 0; i < Camera.allCameras.Length; i++)
        {
            Camera c = Camera.allCameras[i];
            if (c.name == m_selfCamera)
            {
                self = c;
            }
            else if (c.name == m_targetCamera)
            {
                target = c;
            }
        }
        Vector3 v = m_target.position;
        v = target.WorldToViewportPoint(v);
        v = self.ViewportToWorldPoint(v);
        return v;
    }


    public void startFly()
    {
        gameObject.SetActive(true);
        gameObject.SetActive(true);
        if (m_target != null)
        {
            Vector3 v = m_target.position;
            if (m_differentCamera)
            {
                v = changeCamera();
            }

            // Converted into the parent's local space whenever the object has a parent.
            if (m_tran.parent != null)
            {
                v = m_tran.parent.InverseTransformPoint(v);
            }
            if (m_differentCamera)
            {
                // In the cross-camera case z is zeroed to keep the icon on its own plane.
                v.z = 0;
            }
            for (int i = 0; i < m_tweens.Length; i++)
            {
                if (m_tweens[i] is TweenPosition)
                {
                    TweenPosition tp = (TweenPosition)m_tweens[i];
                    // m_fromTarget chooses whether the target is the start or the end point of the
                    // flight.
                    if (m_fromTarget)
                    { tp.from = v; }
                    else
                    { tp.to = v; }
                }
                else if (m_tweens[i] is TweenCurve)
                {
                    TweenCurve tc = (TweenCurve)m_tweens[i];
                    if (m_fromTarget)
                    {
                        tc.m_from = v;
                    }
                    else
                    {
                        tc.m_to = v;
                    }
                }
                m_tweens[i].ResetToBeginning();
                m_tweens[i].Play(true);
            }
        }
        else
        {
            // Without a target the tweens replay with the endpoints they already have.
            for (int i = 0; i < m_tweens.Length; i++)
            {
                m_tweens[i].ResetToBeginning();
                m_tweens[i].Play(true);
            }
        }
        m_shouldStartStop = true;
        // The hide countdown starts from startFly and does not depend on the tweens' own
        // durations.
        m_countDownTime = m_flyTime;
    }
    public void InIt()
    {
        m_tran = transform;
        gameObject.SetActive(false);
    }
}
