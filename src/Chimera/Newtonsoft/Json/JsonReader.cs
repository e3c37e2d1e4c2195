/*
 * Wraps a Json.NET reader for Chimera converters, exposing only the current token's value, read
 * straight through.
 */
namespace Chimera.Newtonsoft.Json
{
    public class JsonReader
    {
        private readonly global::Newtonsoft.Json.JsonReader _reader;

        internal JsonReader(global::Newtonsoft.Json.JsonReader reader)
        {
            _reader = reader;
        }

        public object Value
        {
            get { return _reader.Value; }
        }
    }
}
