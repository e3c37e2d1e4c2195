using System;
using System.Collections;

namespace Chimera.Unity.LiveOps
{
    public delegate void MailActionResultCallback(bool successful);

    /// <summary>
    /// A letter in KoMailMan's inbox.
    /// </summary>
    public interface IMailLetter
    {
        Guid guid { get; }
        DateTime sentTime { get; }
        /// <summary>
        /// Null for a letter that never expires.
        /// </summary>
        DateTime? expirationTime { get; }
        bool isHidden { get; }
        /// <summary>
        /// Whether the letter still has data (such as images) to load.
        /// </summary>
        bool hasExtraDataToLoad { get; }
        IEnumerator LoadExtraDataAsync();
    }
}
