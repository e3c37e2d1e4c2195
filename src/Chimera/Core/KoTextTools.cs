using Chimera.Core.Localization;
using Chimera.Core.Serialization;

namespace Chimera.Core
{
    /// <summary>
    /// The text services the framework uses: the game's localizer (none unless the game sets one) and
    /// the JSON serializer.
    /// </summary>
    public static class KoTextTools
    {
        public static ILocalizer localizer { get; set; }

        public static IJsonSerializer jsonSerializer { get; set; } = new KoJsonSerializer();
    }
}
