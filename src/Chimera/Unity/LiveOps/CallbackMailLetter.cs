/*
 * Mail letter whose only action is a custom action supplied by the caller. It starts unclaimable
 * and undeletable, and it reports the handler's boolean result, or false when no handler is
 * attached.
 */
using Chimera.Core;

namespace Chimera.Unity.LiveOps
{
  public class CallbackMailLetter: BasicMailLetter
  {
    public delegate bool CustomActionCallback(CallbackMailLetter letter);

    public event CustomActionCallback         onCustomActionInvoked;

    public CallbackMailLetter(string customAction)
    {
      this.isClaimable = false;
      this.isDeletable = false;
      this.customActionLabel = customAction;
    }

    public override void PerformCustomAction(MailActionResultCallback callback)
    {
      bool actionSuccessful = false;
      if(this.onCustomActionInvoked != null)
      {
        // With several handlers attached, the multicast call returns only the last handler's
        // result.
        actionSuccessful = this.onCustomActionInvoked(this);
      }

      if(callback != null)
        callback(actionSuccessful);
    }
  }
}
