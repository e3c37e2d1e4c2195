/*
 * Wires the open and close buttons to show and hide the video settings popup. Awake also hides
 * this GameObject, so it starts inactive until something enables it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIVideoSettingsButton : MonoBehaviour
{
    [SerializeField]
    private Button _openButton;
    [SerializeField]
    private GameObject _videoSettingsPopup;
    [SerializeField]
    private Button _closeButton;

    #region MonoBehaviour

    private void Awake()
    {
        this.gameObject.SetActive(false);

        _openButton.onClick.AddListener(() => 
        {
            _videoSettingsPopup.SetActive(true);
        });

        _closeButton.onClick.AddListener(() =>
        {
            _videoSettingsPopup.SetActive(false);
        });
    }

    #endregion
}
