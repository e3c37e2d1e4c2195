using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs OnClick when the Button on the same object is clicked.
/// </summary>
[RequireComponent(typeof(Button))]
public abstract class ButtonClickHandler : MonoBehaviour
{
    protected abstract void OnClick();

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }
}
