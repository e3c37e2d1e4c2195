/*
 * Animates a set of UI cloud images. Each cloud drifts in and out along the line from its anchor
 * origin through its starting position, and the whole set fades between transparent and opaque on
 * request. The fades gate the drift: Update moves the clouds only after a fade to full opacity
 * completes, and any fade stops the drift when it begins. _clouds and _cloudRects are matched by
 * index.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DeathCameraClouds : MonoBehaviour
{
    [SerializeField] private float _wobbleSpeed = 0.5f;
    [SerializeField] private float _wobbleScale = 10f;
    [SerializeField] private float _fadeScale = 0.05f;
    [SerializeField] private List<Image> _clouds;
    [SerializeField] private List<RectTransform> _cloudRects;

    private List<float> _randoms = new List<float>();
    private List<Vector2> _initialPositions = new List<Vector2>();
    private bool _allowWobble;

    private void Reset()
    {
        _clouds = GetComponentsInChildren<Image>().ToList();
        _cloudRects = GetComponentsInChildren<RectTransform>().ToList();
        // GetComponentsInChildren lists this object's own RectTransform first. Removing index 0
        // leaves only the children, so the indices line up with _clouds.
        _cloudRects.RemoveAt(0);
    }

    private void Awake()
    {
        for (var a = 0; a < _clouds.Count; a++)
        {
            _initialPositions.Add(_cloudRects[a].anchoredPosition);
            // A random starting phase of 0–6 radians, close to one full sine period, keeps the
            // clouds out of step.
            var rand = Random.Range(0, 6f);
            _randoms.Add(rand);
            WobbleCloud(a, rand);
        }

        // Clouds start invisible, which overrides the alpha WobbleCloud has just set.
        SetCloudAlpha(0);
    }

    private void Update()
    {
        if (!_allowWobble)
        {
            return;
        }

        for (var a = 0; a < _clouds.Count; a++)
        {
            _randoms[a] += Time.deltaTime * _wobbleSpeed;
            WobbleCloud(a, _randoms[a]);
        }
    }

    private void WobbleCloud(int index, float amount)
    {
        amount = Mathf.Sin(amount);
        var cloud = _clouds[index];
        var rect = _cloudRects[index];
        var scale = amount * _wobbleScale;
        var from = _initialPositions[index];
        // sin scales the offset to ±_wobbleScale (±10 by default) along the direction of the
        // starting position. A cloud anchored exactly at the origin has a zero direction and does
        // not drift.
        var to = from + from.normalized * scale;
        // Moving from the starting position caps the displacement at _wobbleSpeed. With the
        // defaults a cloud shifts at most 0.5 units, although the target can be up to 10 units
        // away.
        rect.anchoredPosition = Vector2.MoveTowards(from, to, _wobbleSpeed);

        if (_allowWobble)
        {
            return;
        }

        // With the defaults the alpha is 0.95 ± 0.05, which means between 0.9 and 1.0.
        SetCloudAlpha(cloud, 0.95f + _fadeScale * amount);
    }

    public void FadeIn(float delay, float duration)
    {
        StartCoroutine(Fade(0, 1, delay, duration));
    }

    public void FadeOut(float delay, float duration)
    {
        StartCoroutine(Fade(1, 0, delay, duration));
    }

    private IEnumerator Fade(float from, float to, float delay, float duration)
    {
        _allowWobble = false;
        SetCloudAlpha(from);

        yield return new WaitForSeconds(delay);

        var step = 1f / duration;
        for (var t = 0f; t <= 1.0f; t += Time.deltaTime * step)
        {
            SetCloudAlpha(Mathf.Lerp(from, to, t));
            yield return null;
        }

        // Sets the exact end alpha, because the loop can stop with t just under 1.
        SetCloudAlpha(to);
        // Drift resumes only after a fade in to 1; fading out leaves it off.
        _allowWobble = to == 1;
    }

    private void SetCloudAlpha(float alpha)
    {
        foreach (var cloud in _clouds)
        {
            SetCloudAlpha(cloud, alpha);
        }
    }

    private void SetCloudAlpha(Image cloud, float alpha)
    {
        var c = cloud.color;
        c.a = alpha;
        cloud.color = c;
    }
}
