/*
 * Window states in sequence: hidden, showing effect, shown, then hiding effect.
 */
using UnityEngine ;

public enum UIWindowStateEnum
{
	Hide,
	PlayingShowEffect,
	Show,
	PlayingHideEffect
}
