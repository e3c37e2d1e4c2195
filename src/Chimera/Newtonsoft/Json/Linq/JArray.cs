namespace Chimera.Newtonsoft.Json.Linq
{
    /// <summary>
    /// A JSON array read into an untyped value by KoJsonSerializer.
    /// </summary>
    public class JArray : global::Newtonsoft.Json.Linq.JArray
    {
        public JArray(global::Newtonsoft.Json.Linq.JArray other) : base(other)
        {
        }
    }
}
