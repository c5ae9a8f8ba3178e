/*
 * Timer state: running is 0 and stopped is 1.
 */
using UnityEngine;


public enum TimerEnum
{
	ERunning,
	EStop,
}
