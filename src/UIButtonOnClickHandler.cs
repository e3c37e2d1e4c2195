using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs HandleOnClick when the Button on the same object is clicked.
/// </summary>
[RequireComponent(typeof(Button))]
public abstract class UIButtonOnClickHandler : MonoBehaviour
{
    protected abstract void HandleOnClick();

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(HandleOnClick);
    }
}
