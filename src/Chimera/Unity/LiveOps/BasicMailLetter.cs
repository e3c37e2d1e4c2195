/*
 * Holds one mail message: its text, links, rewards and flags, plus optional header and footer
 * images fetched from URLs. LoadExtraDataAsync starts the image downloads and makes a Sprite from
 * each texture that arrives. hasExtraDataToLoad stays true until every image that has a URL has a
 * texture. ClaimLetter, DeleteLetter and PerformCustomAction report their outcome through a
 * callback, and the Unity image properties are left out of JSON serialization.
 */
namespace Chimera.Unity.LiveOps
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using Chimera.Core;
  using UnityEngine;
  using Object=UnityEngine.Object;

  public class BasicMailLetter: IMailLetter
  {
    public string headerImageURL;
    public string footerImageURL;

    /// <summary>
    /// Set while a download is in flight, so repeated LoadExtraDataAsync calls don't start a second
    /// request for the same image.
    /// </summary>
    private bool isLoadingHeaderImage;
    private bool isLoadingFooterImage;

    /// <summary>
    /// Each letter gets a new random guid and the current local time as its send time; derived
    /// types may overwrite both.
    /// </summary>
    public BasicMailLetter()
    {
      this.guid = Guid.NewGuid();
      this.sentTime = DateTime.Now;
    }

    public string                    title                   { get; set; }
    public string                    body                    { get; set; }
    public string                    customActionLabel       { get; set; }
    public IList<MailLetterLink>     links                   { get; set; }

    [Newtonsoft.Json.JsonIgnore]
    public Texture2D                 headerImage             { get; set; }
    [Newtonsoft.Json.JsonIgnore]
    public Texture2D                 footerImage             { get; set; }
    [Newtonsoft.Json.JsonIgnore]
    public Sprite                    headerImageSprite       { get; set; }
    [Newtonsoft.Json.JsonIgnore]
    public Sprite                    footerImageSprite       { get; set; }
    
    public Guid                      guid                    { get; set; }
    public HashedString              letterSource            { get; set; }
    public DateTime                  sentTime                { get; set; }
    public DateTime?                 expirationTime          { get; set; }

    public IList<KoReward>           rewards                 { get; set; }
    public bool                      isClaimed               { get; protected set; }
    
    public bool isClaimable
    {
      get;
      set;
    }

    public bool isDeletable
    {
      get;
      set;
    }

    public bool isHidden
    {
      get;
      set;
    }

    public virtual bool hasExtraDataToLoad
    {
      get
      {
        bool hasExtraToLoad = false;

        // Example: a header URL whose texture hasn't arrived yet makes this true, while an empty
        // URL never does.
        hasExtraToLoad |= !string.IsNullOrEmpty(this.headerImageURL) && !this.headerImage;
        hasExtraToLoad |= !string.IsNullOrEmpty(this.footerImageURL) && !this.footerImage;

        return hasExtraToLoad;
      }
    }

    /// <summary>
    /// Only starts the requests and ends on its first step. Completion shows up later as
    /// headerImage or footerImage being set, which callers can watch through hasExtraDataToLoad. A
    /// failed download still clears its loading flag, so a later call retries it.
    /// </summary>
    public virtual IEnumerator LoadExtraDataAsync()
    {
      if(!string.IsNullOrEmpty(this.headerImageURL) && !this.headerImage && !this.isLoadingHeaderImage)
      {
        this.isLoadingHeaderImage = true;
        var uri = new Uri(this.headerImageURL);
        KoAssetLoader.LoadExternalAssetAsync<Texture2D>(uri, (texture) => 
        {
          this.headerImage = texture;
          this.isLoadingHeaderImage = false;

          if(this.headerImage)
          {
            // The sprite covers the whole texture, so a 512 by 128 image gives a 512 by 128 rect,
            // with the pivot at the centre.
            this.headerImageSprite = Sprite.Create(
              texture, 
              new Rect(Vector2.zero, new Vector2(texture.width, texture.height)), 
              new Vector2(0.5f, 0.5f));
          }
        });
      }

      if(!string.IsNullOrEmpty(this.footerImageURL) && !this.footerImage && !this.isLoadingFooterImage)
      {
        this.isLoadingFooterImage = true;
        var uri = new Uri(this.footerImageURL);
        KoAssetLoader.LoadExternalAssetAsync<Texture2D>(uri, (texture) =>
        {
          this.footerImage = texture;
          this.isLoadingFooterImage = false;

          if(this.footerImage)
          {
            this.footerImageSprite = Sprite.Create(
              texture, 
              new Rect(Vector2.zero, new Vector2(texture.width, texture.height)), 
              new Vector2(0.5f, 0.5f));
          }
        });
      }

      yield break;
    }

    public virtual void OnLetterOpened()
    {
      // empty so that derived types can override opening behaviour
    }

    /// <summary>
    /// Rewards are awarded only on the first claim of a claimable letter that has a non-null reward
    /// list. Afterwards the letter is always marked claimed and unclaimable, so a second call
    /// reports false. The callback receives whether rewards were awarded.
    /// </summary>
    public virtual void ClaimLetter(MailActionResultCallback callback)
    {
      var wasClaimed = false;
      // The reward manager is constructed if it doesn't exist yet, so the rewards are always given.
      if(this.isClaimable && !this.isClaimed && this.rewards != null)
      {
        wasClaimed = true;
        
        var rewardMan = KoRewardManager.GetOrConstruct();
        foreach(var nextReward in this.rewards)
          rewardMan.Award(nextReward);
      }

      this.isClaimable = false;
      this.isClaimed = true;

      if(callback != null)
      {
        callback(wasClaimed);
      }
    }

    /// <summary>
    /// With no callback, nothing changes. Otherwise a deletable letter reports true once and then
    /// becomes undeletable, so repeat calls report false.
    /// </summary>
    public virtual void DeleteLetter(MailActionResultCallback callback)
    {
      if(callback != null)
      {
        if(isDeletable)
        {
          this.isDeletable = false;
          callback(true);
        }
        else
        {
          callback(false);
        }
      }
    }

    /// <summary>
    /// The base letter has no custom action and always reports false.
    /// </summary>
    public virtual void PerformCustomAction(MailActionResultCallback callback)
    {
      if(callback != null)
      {
        callback(false);
      }
    }
  }
}
