/*
 * Base class for health bars. It stores current and maximum health. Subclasses draw the bar
 * through FillBar and Init and apply colors through HealthBarColor. Setting Health stores the
 * value and redraws the bar.
 */
using Snails;
using UnityEngine;

public abstract class HealthBarController : MonoBehaviour
{
    [SerializeField] protected float _current;
    [SerializeField] protected float _max;

    [SerializeField] private Color _lowHealthColor;
    [SerializeField] private Color _midHealthColor;
    [SerializeField] private Color _fullHealthColor;

    [SerializeField] [Range(0f, 1f)] private float _midHealthPercent;
    [SerializeField] [Range(0f, 1f)] private float _lowHealthPercent;


    public virtual float Health
    {
        set
        {
            _current = value;

            FillBar();
        }
    }

    public abstract Color HealthBarColor
    {
        set;
    }
    protected float _healthPercent
    {
        // Clamping makes health above the maximum read as 1 and negative health read as 0.
        get { return Mathf.Clamp01(_current / _max); }
    }

    protected virtual void Start()
    {
        // Start resets the current value to the maximum, so a Health value set before Start is
        // overwritten.
        _current = _max;
    }

    public void Init(float maxHealth)
    {
        _max = maxHealth;
        _current = _max;

        Init();
    }

    protected abstract void Init();

    protected Color ColorFromCurrentHealth()
    {
        var percent = _healthPercent;

        // The comparisons are strict. With mid 0.5 and low 0.2, a fraction of 0.6 is full, exactly
        // 0.5 is mid, and exactly 0.2 is low.
        if (percent > _midHealthPercent)
        {
            return _fullHealthColor;
        }
        else if (percent > _lowHealthPercent)
        {
            return _midHealthColor;
        }

        return _lowHealthColor;
    }

    protected abstract void FillBar();
}
