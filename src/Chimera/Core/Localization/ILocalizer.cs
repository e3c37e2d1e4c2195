namespace Chimera.Core.Localization
{
    public interface ILocalizer
    {
        /// <summary>
        /// The current language as its two-letter ISO 639-1 code.
        /// </summary>
        string currentLanguageISO639_1 { get; }

        bool HasKey(string key);

        string Translate(string key);
    }
}
