namespace Chimera.Newtonsoft.Json
{
    /// <summary>
    /// Handed to converters; none of the maker's converters asks anything of it.
    /// </summary>
    public class JsonSerializer
    {
        internal JsonSerializer()
        {
        }
    }
}
