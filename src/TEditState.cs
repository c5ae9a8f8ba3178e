/*
 * Editor modes, from None to EditPortal, for changing stage content.
 */
using UnityEngine;

public enum TEditState
{
	None,
	ChangeColor,
	ChangeSpecial,
	EditStageGrid,
	Eat,
	EditPortal,
}
