/*
 * Internal untyped exporter delegate that receives an object and a JsonWriter.
 */
namespace LitJson
{
	internal delegate void ExporterFunc(object obj, JsonWriter writer);
}
