/*
 * Drives the skybox time of day from the match clock. Each of the four modes selects one of four
 * inspector ranges. On every game-time event from the GameManager, the share of the match already
 * played is mapped onto the active range and written into the skybox day/night cycle. Awake
 * subscribes to that event, and Start fetches the skybox cycle singleton.
 */
using Snails;
using UnityEngine;
using Utils;

public class DaylightController : MonoBehaviourSingleton<DaylightController>
{
    public enum Mode
    {
        Day,
        Morning,
        Evening,
        Night
    }

    [SerializeField] [MinMaxRange(0, 200)] private RangedFloat _dayModeRange;
    [SerializeField] [MinMaxRange(0, 200)] private RangedFloat _morningModeRange;
    [SerializeField] [MinMaxRange(0, 200)] private RangedFloat _eveningModeRange;
    [SerializeField] [MinMaxRange(0, 200)] private RangedFloat _nightModeRange;

    /// <summary>
    /// The setter also recomputes _modeRange, so the next daylight update uses the new mode.
    /// Writing _lightMode directly would leave the old range active.
    /// </summary>
    public Mode LightMode { get { return _lightMode; } set { _lightMode = value; SetRotationValuesByMode(value); } }

    private Borodar.FarlandSkies.LowPoly.SkyboxDayNightCycle _dayNightCycle;
    
    private Mode _lightMode;

    private RangedFloat _modeRange;

    protected override void Awake()
    {
        base.Awake();

        // _lightMode starts at Day, the enum's first value, so the day range is active until
        // LightMode is set.
        SetRotationValuesByMode(_lightMode);
        GameManager.Instance.UpdateGameTime += UpdateDaylight;
    }

    private void Start()
    {
        _dayNightCycle = Borodar.FarlandSkies.Core.Helpers.Singleton<Borodar.FarlandSkies.LowPoly.SkyboxDayNightCycle>.Instance;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Unsubscribes only while a GameManager still exists.
        if (GameManager.IsInstantiated)
        {
            GameManager.Instance.UpdateGameTime -= UpdateDaylight;
        }
    }

    private void SetRotationValuesByMode(Mode mode)
    {
        _modeRange = MinMaxByMode(mode);
    }

    private RangedFloat MinMaxByMode (Mode mode)
    {
        switch (mode)
        {
            case Mode.Morning: return _morningModeRange;
            case Mode.Evening: return _eveningModeRange;
            case Mode.Night: return _nightModeRange;
        }

        // Day, and any value not matched above, falls through to the day range.
        return _dayModeRange;
    }

    private void UpdateDaylight(float time, bool warningTime)
    {
        var matchLength = GameManager.Instance.GameMode.MatchLength;
        // Stops a division by zero when the match has no length.
        if(matchLength == 0)
        {
            matchLength = 1;
        }

        // The share grows as time falls. With matchLength 300, a time of 300 gives 0 and a time of
        // 75 gives 0.75. Times outside 0..300 clamp to 1 or 0.
        var percentDone = Mathf.Clamp01((matchLength - time) / matchLength);

        // With a range of 20–80 and a share of 0.75, TimeOfDay becomes 65.
        _dayNightCycle.TimeOfDay = Mathf.Lerp(_modeRange.minValue, _modeRange.maxValue, percentDone);
    }
}
