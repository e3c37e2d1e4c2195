/*
 * Reacts only to the local player's snail entering the area. It freezes that snail's camera, fades
 * the screen out over one second, then quits matchmaking. A fade-in is requested for the next
 * scene load.
 */
using System.Collections;
using UnityEngine;
using Utils;

public class ExitMatchMakingAreaController : AreaController
{
    public override void OnEnterArea(SnailController snail)
    {
        if (snail.IsLocal)
        {
            snail.CameraFrozen = true;
            StartCoroutine(FadeThenLoadRoutine());
        }
    }

    private IEnumerator FadeThenLoadRoutine()
    {
        ScreenFaderController.Instance.FadeInOnSceneLoad = true;
        yield return ScreenFaderController.Instance.FadeOutRoutine(1f);
        MatchMakingManager.QuitMatchMaking();
    }


    public override void OnExitArea(SnailController snail)
    {
    }

    public override void OnStayArea(SnailController snail)
    {
    }
}
