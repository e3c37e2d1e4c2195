/*
 * Positions text, optionally with an icon, at a given position. It can drift it upward for a set
 * lifetime and then destroys the object. UpdatePosition and PositionOnScreen are virtual so
 * subclasses can change how the position moves and how it maps to the screen.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class FloatingText : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _textMesh = null;

    [SerializeField]
    private Image _icon = null;

    //use veritcal/floating up
    [SerializeField]
    protected float _floatUpSpeed = 1f;

    [SerializeField]
    private float _lifeTime = 1f;

    [SerializeField]
    private Color _defaultColor = Color.black;

    [SerializeField]
    protected RectTransform _rect = null;
    /// <summary>
    /// Current logical position; UpdatePosition changes it and PositionOnScreen applies it to the
    /// RectTransform.
    /// </summary>
    protected Vector3 _position = Vector3.zero;

    private void Start()
    {
        _rect = GetComponent<RectTransform>();
    }

    public void SetText(Vector3 startPosition, string text, bool floatsUp = true)
    {
        SetText(startPosition, text, _defaultColor, floatsUp);
    }

    /// <summary>
    /// The icon is hidden here, so text-only calls clear any icon from an earlier call; the icon
    /// overloads turn it back on afterwards.
    /// </summary>
    public void SetText(Vector3 startPosition, string text, Color textColor, bool floatsUp = true)
    {
        _position = startPosition;
        PositionOnScreen();
        _textMesh.color = textColor;
        _textMesh.text = text;
        _icon.gameObject.SetActive(false);
        // Without floating, the text stays in place and the object is not destroyed by this
        // component.
        if (floatsUp)
        {
            StartCoroutine(FloatUpCoroutine());
        }
    }

    public void SetText(Vector3 startPosition, string text, Sprite icon, bool floatsUp = true)
    {
        SetText(startPosition, text, _defaultColor, icon, floatsUp);
    }

    public void SetText(Vector3 startPosition, string text, Color textColor, Sprite icon, bool floatsUp = true)
    {
        // Runs the text-only path first, which hides the icon, then sets and shows the icon.
        SetText(startPosition, text, textColor, floatsUp);
        _icon.sprite = icon;
        _icon.gameObject.SetActive(true);
    }

    private IEnumerator FloatUpCoroutine()
    {
        // Uses elapsed time rather than a frame count, so the lifetime holds at any frame rate;
        // with a 1-second lifetime at 60 fps it runs about 60 frames.
        for (float t = 0; t < _lifeTime; t += Time.deltaTime)
        {
            UpdatePosition();
            PositionOnScreen();
            yield return null;
        }
        // Destroys the whole object once the lifetime has passed.
        Destroy(gameObject);
    }

    protected virtual void UpdatePosition()
    {
        // Moves up by _floatUpSpeed units per second.
        _position += Vector3.up * _floatUpSpeed * Time.deltaTime;
    }

    protected virtual void PositionOnScreen()
    {
        _rect.position = _position;
    }
}
