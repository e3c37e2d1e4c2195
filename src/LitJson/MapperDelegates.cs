/*
 * Delegate shapes for JSON export and import, in untyped and generic forms, plus a wrapper
 * factory.
 */
namespace LitJson
{
	internal delegate void ExporterFunc(object obj, JsonWriter writer);
	public delegate void ExporterFunc<T>(T obj, JsonWriter writer);

	internal delegate object ImporterFunc(object input);
	public delegate TValue ImporterFunc<TJson, TValue>(TJson input);

	public delegate IJsonWrapper WrapperFactory();
}
