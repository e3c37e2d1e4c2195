/*
 * Collects mail letter settings in a string-keyed payload dictionary, and each typed property
 * reads and writes a fixed key in it. Values may be typed objects set through these properties or,
 * once the payload has been filled from JSON, strings and JArray values. The getters accept both
 * forms, and the array getters convert a JArray once and store the typed array back. Setting the
 * title or body localization raises the payload's minimum mail format version to at least 1.1.
 */
namespace Chimera.Unity.LiveOps
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using Chimera.Core;
  using Chimera.Core.Localization;
  using Version = Chimera.Core.Version;
  
  public class BasicMailLetterBuilder
  {
    /// <summary>
    /// A missing key reads as null, while a stored value that isn't a string makes the cast throw.
    /// </summary>
    public string title
    {
      get
      {
        object titleObj = null;
        this.payload.TryGetValue("title", out titleObj);
        return (string)titleObj;
      }
      set
      {
        this.payload["title"] = value;
      }
    }

    public string titleLocalizationKey
    {
      get
      {
        object titleObj = null;
        this.payload.TryGetValue("titleLocalizationKey", out titleObj);
        return (string)titleObj;
      }
      set
      {
        this.payload["titleLocalizationKey"] = value;
      }
    }

    public string body
    {
      get
      {
        object bodyObj = null;
        this.payload.TryGetValue("body", out bodyObj);
        return (string)bodyObj;
      }
      set
      {
        this.payload["body"] = value;
      }
    }

    public string bodyLocalizationKey
    {
      get
      {
        object bodyObj = null;
        this.payload.TryGetValue("bodyLocalizationKey", out bodyObj);
        return (string)bodyObj;
      }
      set
      {
        this.payload["bodyLocalizationKey"] = value;
      }
    }

    /// <summary>
    /// Stored under "minimumVersion" as a string and parsed into a new Version on every read.
    /// Setting null stores a null value rather than removing the key.
    /// </summary>
    public Version minimumApplicationVersion
    {
      get
      {
        object minVersionObj = null;
        this.payload.TryGetValue("minimumVersion", out minVersionObj);
        return minVersionObj != null ? new Version(minVersionObj.ToString()) : null;
      }
      set
      {
        this.payload["minimumVersion"] = 
          value != null ? value.ToString() : null;
      }
    }

    public Version maximumApplicationVersion
    {
      get
      {
        object maxVersionObj = null;
        this.payload.TryGetValue("maximumVersion", out maxVersionObj);
        return maxVersionObj != null ? new Version(maxVersionObj.ToString()) : null;
      }
      set
      {
        this.payload["maximumVersion"] = 
          value != null ? value.ToString() : null;
      }
    }

    /// <summary>
    /// Accepts a DateTime left in the payload as it is. Otherwise it parses the stored string with
    /// RoundtripKind, so a value written by the setter reads back with the same kind.
    /// </summary>
    public DateTime? expiration
    {
      get
      {
        object expirationObj = null;
        this.payload.TryGetValue("expiration", out expirationObj);

        if(expirationObj is DateTime)
          return (DateTime)expirationObj;

        return expirationObj != null ? DateTime.Parse(expirationObj.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) : (DateTime?)null;
      }
      set
      {
        // The round-trip form reads back the same under any culture and keeps the time's kind (UTC).
        this.payload["expiration"] = value.HasValue ? value.Value.ToString("o", CultureInfo.InvariantCulture) : null;
      }
    }

    public string headerImageURL
    {
      get
      {
        object headerImageURLObj = null;
        this.payload.TryGetValue("headerImageURL", out headerImageURLObj);
        return (string)headerImageURLObj;
      }
      set
      {
        this.payload["headerImageURL"] = value;
      }
    }

    public string footerImageURL
    {
      get
      {
        object footerImageURLObj = null;
        this.payload.TryGetValue("footerImageURL", out footerImageURLObj);
        return (string)footerImageURLObj;
      }
      set
      {
        this.payload["footerImageURL"] = value;
      }
    }

    /// <summary>
    /// A JArray from parsed JSON is converted to KoReward[] and written back through the setter, so
    /// later reads take the first branch without converting again. Any other stored type reads as
    /// null.
    /// </summary>
    public KoReward[] rewards
    {
      get
      {
        object outputObj = null;
        this.payload.TryGetValue("rewards", out outputObj);
        if(outputObj is KoReward[])
          return outputObj as KoReward[];

        if(outputObj is Newtonsoft.Json.Linq.JArray)
          return (this.rewards = (outputObj as Newtonsoft.Json.Linq.JArray).ToObject<KoReward[]>());

        return null;
      }
      set
      {
        this.payload["rewards"] = value;
      }
    }

    public MailLetterLink[] links
    {
      get
      {
        object outputLinkObj = null;
        this.payload.TryGetValue("links", out outputLinkObj);
        if(outputLinkObj is MailLetterLink[])
          return outputLinkObj as MailLetterLink[];

        if(outputLinkObj is Newtonsoft.Json.Linq.JArray)
          return (this.links = (outputLinkObj as Newtonsoft.Json.Linq.JArray).ToObject<MailLetterLink[]>());

        return null;
      }
      set
      {
        this.payload["links"] = value;
      }
    }

    /// <summary>
    /// Stored under the "platforms" key, not the property's name.
    /// </summary>
    public string[] supportedDevicePlatforms
    {
      get
      {
        object outputSdp = null;
        this.payload.TryGetValue("platforms", out outputSdp);
        if(outputSdp is string[])
          return outputSdp as string[];

        if(outputSdp is Newtonsoft.Json.Linq.JArray)
          return (this.supportedDevicePlatforms = (outputSdp as Newtonsoft.Json.Linq.JArray).ToObject<string[]>());

        return null;
      }
      set
      {
        this.payload["platforms"] = value;
      }
    }

    /// <summary>
    /// A missing key or a non-bool value reads as false.
    /// </summary>
    public bool isDeletable
    {
      get
      {
        object isDeletableObj = null;
        this.payload.TryGetValue("deletable", out isDeletableObj);
        return isDeletableObj is bool ? (bool)isDeletableObj : false;
      }
      set
      {
        this.payload["deletable"] = value;
      }
    }

    public string customActionURL
    {
      get
      {
        object outputActionObj = null;
        this.payload.TryGetValue("customActionURL", out outputActionObj);
        return (string)outputActionObj;
      }
      set
      {
        this.payload["customActionURL"] = value;
      }
    }

    /// <summary>
    /// Read and written by SetMinimumFormatVersion, which only ever raises it.
    /// </summary>
    public Version minimumSupportedMailFormat
    {
      get
      {
        object minFormatObj = null;
        this.payload.TryGetValue("minimumMailFormatVersion", out minFormatObj);
        return minFormatObj != null ? new Version(minFormatObj.ToString()) : null;
      }
      set
      {
        this.payload["minimumMailFormatVersion"] = 
          value != null ? value.ToString() : null;
      }
    }

    /// <summary>
    /// Setting this also raises the minimum mail format to 1.1, even when the assigned value is
    /// null.
    /// </summary>
    public KoLocalizedValue[] titleLocalization
    {
      get
      {
        object localeObj = null;
        this.payload.TryGetValue("titleLocalization", out localeObj);

        if(localeObj is KoLocalizedValue[])
          return localeObj as KoLocalizedValue[];

        if(localeObj is Newtonsoft.Json.Linq.JArray)
          return (this.titleLocalization = (localeObj as Newtonsoft.Json.Linq.JArray).ToObject<KoLocalizedValue[]>());

        return null;
      }
      set
      {
        this.payload["titleLocalization"] = value;
        this.SetMinimumFormatVersion(new Version("1.1"));
      }
    }

    public KoLocalizedValue[] bodyLocalization
    {
      get
      {
        object localeObj = null;
        this.payload.TryGetValue("bodyLocalization", out localeObj);

        if(localeObj is KoLocalizedValue[])
          return localeObj as KoLocalizedValue[];

        if(localeObj is Newtonsoft.Json.Linq.JArray)
          return (this.bodyLocalization = (localeObj as Newtonsoft.Json.Linq.JArray).ToObject<KoLocalizedValue[]>());

        return null;
      }
      set
      {
        this.payload["bodyLocalization"] = value;
        this.SetMinimumFormatVersion(new Version("1.1"));
      }
    }

    /// <summary>
    /// Raises the version but never lowers it: with no stored minimum, or with 1.0, the result is
    /// 1.1, while an existing 1.2 stays 1.2.
    /// </summary>
    private void SetMinimumFormatVersion(Version version)
    {
      var currentMin = this.minimumSupportedMailFormat;
      if(currentMin == null || currentMin < version)
        this.minimumSupportedMailFormat = version;
    }

    /// <summary>
    /// Backing store for every property. It is public, so code that edits it directly skips the
    /// format version bump made by the localization setters.
    /// </summary>
    public Dictionary<string, object> payload = new Dictionary<string, object>();
  }
}
