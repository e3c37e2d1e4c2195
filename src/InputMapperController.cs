/*
 * While enabled, opens the control mapper and hides the restore-defaults button; disabling
 * reverses both.
 */
using Snails;
using UnityEngine;
using UnityEngine.UI;

public class InputMapperController: MonoBehaviour
{
    [SerializeField]
    private GameObject _restoreDefaultsButton;

    private void OnEnable()
    {
        _restoreDefaultsButton.SetActive(false);

        GameManager.Instance.ControlMapper.Open();
    }

    private void OnDisable()
    {
        _restoreDefaultsButton.SetActive(true);

        // Close is skipped when no GameManager instance exists.
        if (GameManager.IsInstantiated)
        {
            GameManager.Instance.ControlMapper.Close(true);
        }
    }
}
