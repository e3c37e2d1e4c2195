/*
 * Shows one tab at a time. Start selects the first tab and hides the rest, and TabSelected hides
 * the previous tab, shows the new one, and copies its label text to the shared label when both
 * exist.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TMPro;


public class UITabManager : MonoBehaviour
{
  [SerializeField]
  private List<UITabHeader> _tabs;

  [SerializeField]
  private TextMeshProUGUI _label;

  private UITabHeader _tabSelected;

  private void Start()
  {
    for (int i = 0; i < _tabs.Count; i++)
    {
      if (i == 0)
      {
        TabSelected(_tabs[i]);
      }
      else
      {
        _tabs[i].Hide();
      }
    }
  }

  public void TabSelected(UITabHeader selected)
  {
    if (_tabSelected != null)
    {
      _tabSelected.Hide();
    }

    _tabSelected = selected;
    _tabSelected.Show();

    // An empty LabelText leaves the previous label text in place.
    if (_label != null && !string.IsNullOrEmpty(selected.LabelText))
    {
      _label.text = selected.LabelText;
    }
  }

  private void Reset()
  {
    _tabs = GetComponentsInChildren<UITabHeader>().ToList();
    _label = GetComponentInChildren<TextMeshProUGUI>();
  }
}
