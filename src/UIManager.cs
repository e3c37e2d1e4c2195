/*
 * A singleton that initialises ToggledUIManager in Awake, then hides any toggled UI still active
 * once the first frame ends. ChatOpened reports whether a registered chat controller is open, and
 * false when there is no instance.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Utils;

public class UIManager : MonoBehaviourSingleton<UIManager>
{
  public static List<UIChatController> ChatControllers = new List<UIChatController>();

  public static bool ChatOpened
  {
    get
    {
      return IsInstantiated && ChatControllers.Any(cc => cc.ChatOpened);
    }
  }

  protected override void Awake()
  {
    base.Awake();

    ToggledUIManager.Init();
  }

  private IEnumerator Start()
  {
    yield return new WaitForEndOfFrame();

    if (ToggledUIManager.HasActiveUI)
    {
      ToggledUIManager.Hide(null);
    }
  }
}
