/*
 * Turns a KoCompensation into a mail letter. It copies the compensation's rewards and send time,
 * derives a fixed guid from its id, translates the title and body keys when the localizer knows
 * them, and applies its payload options. The letter is claimable only with rewards and deletable
 * only without them, and a successful claim removes it from the mail manager.
 */
using System.Collections.Generic;
using Chimera.Core.LiveOps;

namespace Chimera.Unity.LiveOps
{
  public class CompensationLetter: BasicMailLetter
  {
    public readonly KoCompensation compensation;

    public CompensationLetter(KoCompensation compensation)
    {
      this.compensation = compensation;
      this.rewards = compensation.rewards;

      // A default send time keeps the current local time set by the base constructor.
      if(!compensation.sentTime.Equals(default(System.DateTime)))
      {
        this.sentTime = compensation.sentTime;
      }

      var localizer = Core.KoTextTools.localizer;

      // Built from the compensation id plus fixed constant parts, so the same compensation always
      // gets the same guid, replacing the random one from the base constructor.
      this.guid = new System.Guid(
        (int)compensation.guid, 
        COMPENSATION_GUID_B_COMP, 
        COMPENSATION_GUID_C_COMP,
        COMPENSATION_GUID_D_COMP);
      this.title = localizer != null && localizer.HasKey(compensation.titleID) ? 
        localizer.Translate(compensation.titleID) : compensation.titleID;
      this.body  = localizer != null && localizer.HasKey(compensation.descriptionID) ?
        localizer.Translate(compensation.descriptionID) : compensation.descriptionID;
      
      KoMailMan.ApplyMailOptionsToLetter(this, (Dictionary<string, object>)compensation.payload);
      // These are assigned after the mail options, so these two values override anything the
      // options set.
      this.isClaimable = this.rewards != null && this.rewards.Count > 0;
      this.isDeletable = this.rewards == null || this.rewards.Count == 0;
    }

    public override void ClaimLetter(MailActionResultCallback callback)
    {
      base.ClaimLetter((successful) =>
      {
        // The letter is removed only when rewards were actually awarded and a mail manager exists.
        if(successful && KoMailMan.Exists)
        {
          KoMailMan.Get.RemoveLetter(this);
        }

        if(callback != null)
        {
          callback(successful);
        }
      });
    }

    const short COMPENSATION_GUID_B_COMP = 1337;
    const short COMPENSATION_GUID_C_COMP = 256;
    static readonly byte[] COMPENSATION_GUID_D_COMP = new byte[] {1, 2, 4, 8, 16, 32, 64, 128};
  }
}
