/*
 * Holds a callback together with the time value it starts at.
 */
using System;
using UnityEngine;

internal struct DelayAction
{
    public float startTime;
    public Action action;
}
