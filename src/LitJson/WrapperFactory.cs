/*
 * Parameterless delegate that produces an IJsonWrapper.
 */
namespace LitJson
{
	public delegate IJsonWrapper WrapperFactory();
}
