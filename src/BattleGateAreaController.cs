/*
 * When the local player's snail enters, freezes its camera, fades out over one second, then enters
 * matchmaking; exit and stay do nothing.
 */
using System.Collections;
using Utils;
using Constants;

public class BattleGateAreaController : AreaController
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
        // Set before the fade starts, so the next loaded scene fades in.
        ScreenFaderController.Instance.FadeInOnSceneLoad = true;
        yield return ScreenFaderController.Instance.FadeOutRoutine(1f);
        MatchMakingManager.EnterMatchmaking();
    }

    public override void OnExitArea(SnailController snail)
    {

    }

    public override void OnStayArea(SnailController snail)
    {

    }
}
