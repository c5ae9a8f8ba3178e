/*
 * Portal display flags; Normal is 0 and Invisible sets the lowest bit.
 */
using System;
[Flags]
public enum PortalFlag
{
	Normal = 0,
	Invisible = 1,
}
