/*
 * A singleton settings panel, opened and closed through a ToggledUI, that refuses to close while
 * any game setting has unsaved changes. Start hides the quit button, wires the close buttons,
 * initialises the quality settings and each game setting controller, and listens for scene loads
 * to show or hide the leave-match button. Closing with dirty settings opens an apply confirmation
 * popup instead. From that popup, Save writes only the dirty settings and ResetToSaved reverts
 * them, and either one then hides the panel. CanClose gives IToggleVerifiable callers the same
 * dirty check.
 */
using Rewired;
using Rewired.ComponentControls;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using Snails;
using Utils;

public class UIGameSettingsManager : MonoBehaviourSingleton<UIGameSettingsManager>, IToggleVerifiable
{
  [SerializeField]
  private Button[] _closeButtons;
  [SerializeField]
  private UIGameSettingController[] _gameSettings;
  [SerializeField]
  private GameObject _leaveMatchButton;
  [SerializeField]
  private GameObject _quitButton;
  [SerializeField]
  private ToggledUI _toggledUI;
  [SerializeField]
  private GameObject _applyConfirmationPopup;

  [SerializeField]
  private UIQualitySettingBase[] _qualitySettings;
  [SerializeField]
  private UIQualitySettingsController _qualitySettingsController;

  private bool _isAnyDirty
  {
    get
    {
      // True when at least one controller reports IsDirty, and false for an empty array.
      return _gameSettings.Any(gameSetting => gameSetting.IsDirty);
    }
  }
  
  protected override void Awake()
  {
    base.Awake();
  }

  private void Start()
  {
    _quitButton.SetActive(false);

    foreach (var button in _closeButtons)
    {
      button.onClick.AddListener(Close);
    }

    _qualitySettingsController.Init();
    _qualitySettingsController.SubscribeToPlayerPrefs();
    foreach (var qualitySetting in _qualitySettings)
    {
      qualitySetting.Init();
    }

    foreach (var gameSetting in _gameSettings)
    {
      gameSetting.Init();
    }

    SceneManager.sceneLoaded += OnSceneLoad;

    _applyConfirmationPopup.SetActive(false);
  }

  private void Reset()
  {
    // The editor's Reset fills the array from child controllers.
    _gameSettings = GetComponentsInChildren<UIGameSettingController>();
  }

  private void OnSceneLoad(Scene scene, LoadSceneMode mode)
  {
    // After loading the scene named "KillSwitch", the leave-match button keeps its current state.
    if (SceneManager.GetActiveScene ().name == "KillSwitch") {
      return;
    }

    // The leave-match button shows only when a GameManager exists and has a game mode.
    bool showLeaveMatchButton = GameManager.IsInstantiated && GameManager.Instance.HasGameMode;
    _leaveMatchButton.SetActive(showLeaveMatchButton);
  }

  public void Save()
  {
    foreach (var gameSetting in _gameSettings)
    {
      if (gameSetting.IsDirty)
      {
        gameSetting.SaveValue();
      }
    }
    // The panel is hidden only when the popup was open, so a direct Save leaves the panel showing.
    if (_applyConfirmationPopup.activeInHierarchy)
    {
      _toggledUI.Hide();
    }
    _applyConfirmationPopup.SetActive(false);
  }

  public void ResetToDefault()
  {
    foreach (var gameSetting in _gameSettings)
    {
      gameSetting.SetDefaultValue();
    }
  }

  public void ResetToSaved()
  {
    foreach (var gameSetting in _gameSettings)
    {
      gameSetting.SetValueFromSave();
    }

    if (_applyConfirmationPopup.activeInHierarchy)
    {
      _toggledUI.Hide();
    }
    _applyConfirmationPopup.SetActive(false);
  }

  public void LeaveGame()
  {
    // Shows the loading overlay before leaving matchmaking, then hides the panel.
    LoadingOverlayManager.ShowForSceneLoad();
    MatchMakingManager.QuitMatchMaking();
    _toggledUI.Hide();
  }

  public void QuitGame()
  {
    Application.Quit();
  }

  public void Open()
  {
    _toggledUI.Show(false);
  }

  public void Close()
  {
    if (_isAnyDirty)
    {
      NotifyCantClose();
    }
    else
    {
      _toggledUI.Hide();
    }
  }

  public bool CanOpen()
  {
    return true;
  }

  public bool CanClose()
  {
    return !_isAnyDirty;
  }

  /// <summary>
  /// CanOpen always returns true, so this is never needed.
  /// </summary>
  public void NotifyCantOpen()
  {
  }

  public void NotifyCantClose()
  {
    _applyConfirmationPopup.SetActive(true);
  }
}
