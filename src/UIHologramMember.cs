/*
 * Shows or hides a hologram and its name tag together. Set writes the player's name, and Clear
 * hides both objects without changing the text.
 */
using UnityEngine;
using TMPro;


public class UIHologramMember : MonoBehaviour
{
    [SerializeField]
    private GameObject _hologram = null;
    [SerializeField]
    private TextMeshPro _nametag = null;

    public void Set(string playerName)
    {
        _hologram.SetActive(true);
        _nametag.gameObject.SetActive(true);
        _nametag.text = playerName;
    }

    public void Clear()
    {
        _hologram.SetActive(false);
        _nametag.gameObject.SetActive(false);
    }
}
