/*
 * Fades the screen out over one second and then leaves matchmaking, with a fade-in flagged for the
 * next scene load.
 */
using System.Collections;
using Utils;

public class BackToLobbyButton : ButtonClickHandler
{
    protected override void OnClick()
    {
        StartCoroutine(FadeThenLoadRoutine());
    }

    private IEnumerator FadeThenLoadRoutine()
    {
        // Set before the fade starts so the next scene loaded fades back in.
        MonoBehaviourSingleton<ScreenFaderController>.Instance.FadeInOnSceneLoad = true;

        yield return MonoBehaviourSingleton<ScreenFaderController>.Instance.FadeOutRoutine(1f);

        MatchMakingManager.QuitMatchMaking();
    }
}
