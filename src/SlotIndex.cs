/// <summary>
/// Ten slot indexes whose values equal their numbers, 0 to 9.
/// </summary>
public enum SlotIndex
{
    Slot0 = 0,
	Slot1 = 1,
	Slot2 = 2,
	Slot3 = 3,
	Slot4 = 4,
	Slot5 = 5,
	Slot6 = 6,
	Slot7 = 7,
	Slot8 = 8,
	Slot9 = 9,
}
