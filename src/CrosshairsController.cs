/*
 * Drives the crosshair size from an accuracy value between 0 and 1. Each frame, accuracy drops if
 * any registered affector reports IsReducing and recovers otherwise, at a rate taken from the
 * weapon profile. The crosshair is then scaled between the large and small sizes.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrosshairsController : MonoBehaviour
{
    [SerializeField]
    private Transform _container = null;

    [SerializeField]
    private float _minScale = 0.5f;

    [SerializeField]
    private float _maxScale = 2f;

    /// <summary>
    /// Full-size scale vectors built once in Awake from the min and max settings.
    /// </summary>
    private Vector3 _small;
    private Vector3 _large;

    /// <summary>
    /// 1 means fully accurate (smallest crosshair) and 0 means least accurate (largest).
    /// </summary>
    private float _accuracy = 1f;
    public float Accuracy
    {
        get
        {
            return _accuracy;
        }
    }

    /// <summary>
    /// Accuracy change per second, in both directions; SetProfile replaces it with the profile's
    /// Accuracy.
    /// </summary>
    private float _accuracyFalloffRate = 1f;

    private List<IAffectsAccuracy> _affectors = new List<IAffectsAccuracy>();

    protected void Awake()
    {
        _small = Vector3.one * _minScale;
        _large = Vector3.one * _maxScale;
    }

    private void Update()
    {
        HandleAccuracyChanges();
        UpdateAccuracyDisplay();
    }

    public void RegisterAccuracyAffector(IAffectsAccuracy affector)
    {
        _affectors.Add(affector);
    }

    public void UnregisterAccuracyAffector(IAffectsAccuracy affector)
    {
        _affectors.Remove(affector);
    }

    public void SetProfile(WeaponProfile profile)
    {
        _accuracyFalloffRate = profile.Accuracy;
    }

    private void HandleAccuracyChanges()
    {
        // A single reducing affector is enough, so the scan stops at the first one found.
        bool someoneIsReducingAccuracy = false;

        foreach (var affector in _affectors)
        {
            if (affector.IsReducing)
            {
                someoneIsReducingAccuracy = true;
                break;
            }
        }

        if (someoneIsReducingAccuracy)
        {
            // With a rate of 2 and deltaTime 0.1, accuracy falls by 0.2 per frame, so going from 1
            // to 0 takes 0.5 seconds.
            _accuracy -= _accuracyFalloffRate * Time.deltaTime;
        }
        else
        {
            _accuracy += _accuracyFalloffRate * Time.deltaTime;
        }

        _accuracy = Mathf.Clamp01(_accuracy);
    }

    private void UpdateAccuracyDisplay()
    {
        // Accuracy 1 gives the small scale and 0 the large; with min 0.5 and max 2, accuracy 0.5
        // gives a scale of 1.25.
        _container.localScale = Vector3.Lerp(_large, _small, _accuracy);
    }
}
