/*
 * A persistent singleton that shows the touch controls listed for the current UITouchControlsState
 * and hides all others. SetState turns every control off, then turns on that state's entries and
 * remembers whether the fire button belongs to the state. Outside a game mode, the fire button
 * also stays hidden when the lobby weapon is the no-weapon profile or display-only. That is
 * checked again on every EquipmentManager loadout change once the manager has initialised.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Rewired.ComponentControls;
using UnityEngine;
using Snails;
using Utils;

public class UITouchControlsManager : PersistentMonoBehaviourSingleton<UITouchControlsManager>
{
  [SerializeField]
  private List<TouchControl> _allTouchControls;

  [SerializeField]
  private List<ActiveTouchControlsForState> _activeTouchControlsForStates;

  [SerializeField]
  private GameObject _missileUnlockButton;

  [SerializeField]
  private GameObject _fireButton;

  private bool _fireButtonInState;

  protected override void Awake()
  {
    base.Awake();

    // Every control starts hidden.
    SetState(UITouchControlsState.Disabled);
  }

  private IEnumerator Start() {
    // Subscribing waits until EquipmentManager reports it has initialised.
    yield return new WaitUntil(() => EquipmentManager.IsInitialized);
    EquipmentManager.LoadoutChanged += OnLoadoutChanged;
  }

  protected override void OnDestroy() {
    EquipmentManager.LoadoutChanged -= OnLoadoutChanged;
    base.OnDestroy();
  }

  private void OnLoadoutChanged() {
    // The button shows only if the current state includes it and the lobby-weapon rule allows it.
    _fireButton.SetActive(_fireButtonInState && !ShouldHideFireButton());
  }

  public void SetState(UITouchControlsState state)
  {
    foreach (TouchControl control in _allTouchControls)
    {
      control.gameObject.SetActive(false);
    }

    // Only the first entry for the state is used. Without one, every control stays off and an
    // error is logged.
    ActiveTouchControlsForState activeState = _activeTouchControlsForStates.Where(x => x.State == state).FirstOrDefault();
    _fireButtonInState = activeState != null && activeState.TouchControls.Contains(_fireButton);

    if (activeState != null)
    {
      foreach (GameObject go in activeState.TouchControls)
      {
        if (go == _fireButton && ShouldHideFireButton())
          continue;

        go.SetActive(true);
      }
    }
    else
    {
      Debug.LogError("[UITouchControlsManager] No controls state setup for state - " + state);
    }
  }

  private bool ShouldHideFireButton() {
    // In a game mode the fire button is never hidden by this rule.
    if (GameManager.Instance.HasGameMode)
      return false;

    if (EquipmentManager.Loadout.LobbyWeapon == ProfileManager.NoWeaponProfile || EquipmentManager.Loadout.LobbyWeapon.IsDisplayOnly)
      return true;

    return false;
  }

  public void SetMissileUnlockButtonState(bool isActive)
  {
    _missileUnlockButton.SetActive(isActive);
  }

  private void Reset()
  {
    _allTouchControls = GetComponentsInChildren<TouchControl>().ToList();
  }
}

/// <summary>
/// Links a UITouchControlsState to the GameObjects that SetState enables for it, set up in the
/// inspector.
/// </summary>
[System.Serializable]
public class ActiveTouchControlsForState
{
  public UITouchControlsState State;
  public List<GameObject> TouchControls;
}
