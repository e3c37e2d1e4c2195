/*
 * Five internal condition markers for the JSON code, numbered 0 to 4.
 */
namespace LitJson
{
	internal enum Condition
	{
		InArray,
		InObject,
		NotAProperty,
		Property,
		Value
	}
}
