/*
 * World-space health bar that shows health by setting the fill rect's width between a minimum and
 * the background's width.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldHealthBarController : HealthBarController {
	[SerializeField]
	private RectTransform _fillBarRect;
	[SerializeField]
	private RectTransform _backgroundRect;
	[SerializeField]
	private Image _image;
	private float _fillBarMaxWidth;
	private float _fillBarMinWidth;
	[SerializeField]
	private float _zeroHealthWidth = 111f;

	public override Color HealthBarColor {
		set {
			_image.color = value;
		}
	}

	protected override void Start() {
		base.Start();
		_fillBarMaxWidth = _backgroundRect.GetWidth();
		// The minimum width is the fill bar's own height.
		_fillBarMinWidth = _fillBarRect.GetHeight();
	}

	protected override void Init() {
		if (_fillBarRect == null) {
			return;
		}
		// Sets the bar to full width, as measured in Start.
		_fillBarRect.sizeDelta = new Vector2(_fillBarMaxWidth, _fillBarRect.sizeDelta.y);
	}

	protected override void FillBar() {
		// At zero health the bar uses the fixed _zeroHealthWidth instead of the minimum.
		if (_healthPercent <= 0f) {
			_fillBarRect.sizeDelta = new Vector2(_zeroHealthWidth, _fillBarRect.sizeDelta.y);
		} else {
			// With a minimum of 20, a maximum of 200 and 50% health, the width is 110.
			float width = Mathf.Lerp(_fillBarMinWidth, _fillBarMaxWidth, _healthPercent);
			_fillBarRect.sizeDelta = new Vector2(width, _fillBarRect.sizeDelta.y);
		}
	}
}
