/*
 * Popup that closes itself when the inventory fetch succeeds or fails, or when a cloud script run
 * fails. It subscribes on enable and unsubscribes when its close click runs.
 */
using UnityEngine;

public class DLCValidationOverlayPopup : BasePopup
{
    /// <summary>
    /// Overrides the base Start with nothing, so the base Start is not run.
    /// </summary>
    protected override void Start()
    {
        //no-op
    }

    private void OnEnable()
    {
        UserInventoryManager.FetchInventoryFailed += Close;
        UserInventoryManager.FetchInventorySucceeded += Close;
        CloudCodeManager.RunCloudScriptFailed += CloudCodeFailed;
    }

    /// <summary>
    /// Adapts the string-taking failure event to Close; the error text is not used.
    /// </summary>
    private void CloudCodeFailed(string error)
    {
        Close();
    }

    protected override void OnCloseClick()
    {
        base.OnCloseClick();

        UserInventoryManager.FetchInventoryFailed -= Close;
        UserInventoryManager.FetchInventorySucceeded -= Close;
        CloudCodeManager.RunCloudScriptFailed -= CloudCodeFailed;
    }
}
