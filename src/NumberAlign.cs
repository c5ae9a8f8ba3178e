/*
 * Alignment choices for numbers: Left is 0, Right 1 and Center 2.
 */
using System;
[Flags]
public enum NumberAlign
{
	Left,
	Right,
	Center
}
