/*
 * Defines when a numbered dialog group plays during a stage, and with which background.
 */
using UnityEngine;

//触发位置的枚举
public enum DialogTriggerPos
{
	StageStart,
	StageEnd,
}

//对话事件
public struct DialogEvent
{
	public string           backPic;//背景图片
	public int              dialogGroupNum;//第几组对话
	public bool             need3Star;//是否3星过才出对话
	public DialogTriggerPos triggerPos;//触发位置
} ;
