/*
 * Internal untyped delegate that converts one object into another object.
 */
namespace LitJson
{
	internal delegate object ImporterFunc(object input);
}
