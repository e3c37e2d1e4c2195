/*
 * Keeps a CurrencyDisplay on the same object showing one currency type. It waits for
 * CurrencyManager to finish loading before setting the initial value, then applies each change for
 * that type.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CurrencyDisplay))]
public class CurrencySync : MonoBehaviour
{
    [SerializeField]
    private CurrencyDisplay _display = null;

    [SerializeField]
    private Enums.CurrencyType _type;

    /// <summary>
    /// Fills the display reference automatically when the component is added or reset in the
    /// editor.
    /// </summary>
    private void Reset()
    {
        _display = GetComponent<CurrencyDisplay>();
    }

    private void Awake()
    {
        // Subscribing in Awake catches changes raised before loading finishes and before Start
        // shows the first value.
        CurrencyManager.CurrencyChanged += OnCurrencyChanged;
    }

    private void OnDestroy()
    {
        CurrencyManager.CurrencyChanged -= OnCurrencyChanged;
    }

    private IEnumerator Start()
    {
        // Holds the first Set back until currency data is fully loaded.
        yield return new WaitUntil(() => CurrencyManager.IsFullyLoaded);
        _display.Set(_type, CurrencyManager.GetCurrencyByType(_type));
    }

    private void OnCurrencyChanged(Enums.CurrencyType type, int newValue)
    {
        // Changes to other currency types are ignored.
        if (type != _type)
        {
            return;
        }

        _display.Set(type, newValue);
    }
}
