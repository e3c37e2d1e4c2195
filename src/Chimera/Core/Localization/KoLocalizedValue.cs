using System.Collections.Generic;

namespace Chimera.Core.Localization
{
    /// <summary>
    /// A text for the languages listed (ISO 639-1 codes); with none listed, for any language.
    /// </summary>
    public class KoLocalizedValue
    {
        public List<string> languages;
        public string localization;
    }
}
