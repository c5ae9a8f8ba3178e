/*
 * Each value is a separate power of two, so one cell can carry several flags at once; for example
 * Jelly together with Cage gives 2 + 64 = 66.
 */
using System;
[Flags]
public enum GridFlag
{
	GenerateCap = 1,
	Jelly     = 2,
	JellyDouble = 4,
	Birth     = 8,
	NotGenerateCap = 16,
	Stone       = 32,
	Cage       = 64,
	Chocolate  = 128,
	FruitExit = 256,
	Portal =512,
	PortalStart =1024,
	PortalEnd = 2048,
	MoveAble = 4096 ,          //可移动点
	Iron = 8192,                 //铁块
	CantResort = 16384
}
