/// <summary>
/// Five condition kinds, from InArray to Value, numbered 0 to 4.
/// </summary>
enum Condition
{
	InArray,
	InObject,
	NotAProperty,
	Property,
	Value
}
