using System;

namespace Chimera.Newtonsoft.Json
{
    /// <summary>
    /// Leaves the member out of the JSON (honoured by KoJsonSerializer).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class JsonIgnoreAttribute : Attribute
    {
    }

    /// <summary>
    /// Writes the member back when read, even through a private setter (honoured by KoJsonSerializer).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class JsonPropertyAttribute : Attribute
    {
    }
}
