/*
 * Drives the CanvasGroup on this object: showing or hiding the object, toggling its interactable
 * and blocksRaycasts flags, and fading its alpha. Each toggle can optionally reach every
 * CanvasGroup under this object too. The CanvasGroup is looked up once and cached behind _frame.
 * The combined show and hide methods change visibility first, then interaction, then raycast
 * blocking. Fades are coroutines and must be started with StartCoroutine or yielded from another
 * coroutine.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A mixin-type controller for UI components which need basic functionality:
/// visibility, opacity, user interaction, and the like.
/// </summary>
[RequireComponent (typeof(CanvasGroup))]
public class UIBaseComponentController : MonoBehaviour {
	#region Properties.

	private CanvasGroup _frameBacker;

	protected CanvasGroup _frame {
		get {
			// RequireComponent on the class keeps a CanvasGroup on this object, so the lookup runs
			// on first access and the result is reused afterwards.
			if (_frameBacker == null)
				_frameBacker = GetComponent<CanvasGroup>();

			return _frameBacker;
		}
	}

	#endregion

	#region Public Methods.

	public void Hide ()
	{
		gameObject.TrySetActive(false, true);
	}

	public void Show ()
	{
		gameObject.TrySetActive(true, true);
	}

	public void ShowAndEnableInteractionAndRaycasts (bool affectChildrenCanvasGroups = false)
	{
		Show();
		EnableUserInteraction(affectChildrenCanvasGroups);
		EnableRaycastBlocking(affectChildrenCanvasGroups);
	}

	public void HideAndDisableInteractionAndRaycasts (bool affectChildrenCanvasGroups = false)
	{
		Hide();
		DisableUserInteraction(affectChildrenCanvasGroups);
		DisableRaycastBlocking(affectChildrenCanvasGroups);
	}

	public void EnableRaycastBlocking (bool affectChildrenCanvasGroups = false)
	{
		SetBlockRaycasts(true, affectChildrenCanvasGroups);
	}

	public void DisableRaycastBlocking (bool affectChildrenCanvasGroups = false)
	{
		SetBlockRaycasts(false, affectChildrenCanvasGroups);
	}

	private void SetBlockRaycasts (bool blocksRaycasts, bool affectChildrenCanvasGroups = false)
	{
		_frame.blocksRaycasts = blocksRaycasts;
		if (affectChildrenCanvasGroups)
			SetChildrenBlockRaycasts(blocksRaycasts);
	}

	private void SetChildrenBlockRaycasts (bool blocksRaycasts)
	{
		// Unity's GetComponentsInChildren also returns the group on this object itself, so it gets
		// the same value a second time.
		CanvasGroup[] frames = _frame.GetComponentsInChildren<CanvasGroup>();
		foreach (CanvasGroup frame in frames)
			frame.blocksRaycasts = blocksRaycasts;
	}

	public void EnableUserInteraction (bool affectChildrenCanvasGroups = false)
	{
		SetUserInteraction(true, affectChildrenCanvasGroups);
	}

	public void DisableUserInteraction (bool affectChildrenCanvasGroups = false)
	{
		SetUserInteraction(false, affectChildrenCanvasGroups);
	}

	private void SetUserInteraction (bool interactable, bool affectChildrenCanvasGroups = false)
	{
		_frame.interactable = interactable;
		if (affectChildrenCanvasGroups)
			SetChildrenUserInteraction(interactable);
	}

	private void SetChildrenUserInteraction (bool interactable)
	{
		CanvasGroup[] frames = _frame.GetComponentsInChildren<CanvasGroup>();
		foreach (CanvasGroup frame in frames)
			frame.interactable = interactable;
	}

	public IEnumerator FadeTo (float desiredOpacity, float duration)
	{
		// The start opacity is read from the current alpha when the coroutine begins, not when it
		// is created.
		yield return StartCoroutine(FadeToFrom(_frame.alpha, desiredOpacity, duration));
	}

	public IEnumerator FadeToFrom (float startOpacity, float desiredOpacity, float duration)
	{
		if (duration > 0f) {
		
			// Progress advances by deltaTime/duration per frame; with duration 0.5 at a deltaTime
			// of 0.0167, t grows by about 0.033, so the fade takes about 30 frames.
			float step = 1f / duration;
			for (float t = 0f; t <= 1f; t += Time.deltaTime * step) {
				_frame.alpha = Mathf.SmoothStep(startOpacity, desiredOpacity, t);
				yield return null;
			}

		}

		// The loop can end with t just below 1, so this sets the exact target; a zero or negative
		// duration jumps here at once.
		_frame.alpha = desiredOpacity;
	}

	#endregion
}
