/*
 * Public generic exporter delegate, the typed counterpart of ExporterFunc.
 */
namespace LitJson
{
	public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
}
