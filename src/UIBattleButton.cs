/*
 * On click, asks for a fade-in on the next scene load, waits for a one-second screen fade-out,
 * then enters matchmaking.
 */
using System.Collections;

public class UIBattleButton : UIButtonOnClickHandler
{
	#region UIButtonOnClickHandler implementation
	
	protected override void HandleOnClick ()
	{
		StartCoroutine(FadeThenLoadRoutine());
	}
	
	#endregion
	
	#region Game Loading.
	
	private IEnumerator FadeThenLoadRoutine ()
	{
		ScreenFaderController.Instance.FadeInOnSceneLoad = true;
		
		yield return ScreenFaderController.Instance.FadeOutRoutine(1f);
		
		MatchMakingManager.EnterMatchmaking();
	}
	
	#endregion
}
