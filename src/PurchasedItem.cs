/*
 * Lists shop items in groups: pre-game and in-game boosts, after-game extensions, then hearts,
 * stage unlock, moon scraps and the big hammer; None comes last.
 */
using UnityEngine;

public enum PurchasedItem
{

	ItemPreGame_PlusStep,
	ItemPreGame_AddEatColor,
	ItemPreGame_PlusTime,
	ItemPreGame_ExtraScore,

	ItemInGame_Resort,
	ItemInGame_Hammer,
	ItemInGame_ChocoStoper,
	ItemInGame_TimeStoper,


    ItemAfterGame_PlusStep,
    ItemAfterGame_PlusTime,
    ItemAfterGame_AddCountDownNumber,
    Item_Hearts,
    Item_UnlockStage,
    Item_MoonScrap,
    ItemInGame_HammerBig,

    None
}
