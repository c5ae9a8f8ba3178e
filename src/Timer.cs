/*
 * Delayed calls on real time, so they also fire while Time.timeScale is 0. CapsApplication.Update
 * runs the due ones each frame; clear drops every pending call when a scene is unloaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Timer
{
    private static List<DelayAction> m_actions = new List<DelayAction>();

    public static void AddDelayFunc(float delay, Action func)
    {
        DelayAction da = new DelayAction();
        da.startTime = GetRealTimeSinceStartUp() + delay;
        da.action = func;
        m_actions.Add(da);
    }

    public static void clear()
    {
        m_actions.Clear();
    }

    public static float GetRealTimeSinceStartUp()
    {
        return Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Runs, in the order they were added, the calls whose time has come. Calls added by a running
    /// call wait for a later frame.
    /// </summary>
    public static void Update()
    {
        float now = GetRealTimeSinceStartUp();
        List<DelayAction> due = new List<DelayAction>();
        for (int i = 0; i < m_actions.Count; )
        {
            if (m_actions[i].startTime <= now)
            {
                due.Add(m_actions[i]);
                m_actions.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
        foreach (DelayAction da in due)
        {
            da.action();
        }
    }
}
