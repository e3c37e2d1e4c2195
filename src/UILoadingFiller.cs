/*
 * Animates a radial filled image as an endless loading spinner that drains and refills in turn.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UILoadingFiller : MonoBehaviour
{
    [SerializeField] private Image _image;
    [SerializeField] private float _fillSpeed = 1.0f;

    private bool  _filling = false;
    private float _start   = 1.0f;
    private float _end     = 0.0f;
    private float _timer   = 0.0f;

    private void Reset()
    {
        _image                    = GetComponent<Image>();
        _image.type               = Image.Type.Filled;
        _image.fillMethod         = Image.FillMethod.Radial360;
        _image.fillOrigin         = (int)Image.Origin360.Top;
        _image.fillClockwise      = false;
    }

    // Update is called once per frame
    private void Update()
    {
        // With _fillSpeed 1 each sweep takes one second; Lerp clamps so overshoot past 1 still
        // gives the end value.
        _timer             += Time.deltaTime * _fillSpeed;

        _image.fillAmount  = Mathf.Lerp(_start, _end, _timer);

        if (_timer >= 1)
        {
            _timer            = 0.0f;
            // Starts drained from full to empty, then flips to filling from empty to full,
            // changing direction each sweep.
            _filling          = !_filling;

            _start = _filling ? 0.0f : 1.0f;
            _end   = _filling ? 1.0f : 0.0f;

            _image.fillClockwise = _filling;
        }
    }
}
