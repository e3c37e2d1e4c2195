/*
 * Wraps a Json.NET writer for Chimera converters; its one operation passes raw JSON through,
 * written unchanged as one value.
 */
namespace Chimera.Newtonsoft.Json
{
    public class JsonWriter
    {
        private readonly global::Newtonsoft.Json.JsonWriter _writer;

        internal JsonWriter(global::Newtonsoft.Json.JsonWriter writer)
        {
            _writer = writer;
        }

        public void WriteRawValue(string json)
        {
            _writer.WriteRawValue(json);
        }
    }
}
