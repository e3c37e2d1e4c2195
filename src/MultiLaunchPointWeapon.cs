/*
 * A weapon that fires from several launch points in turn. Each volley launches _numPerVolley
 * rounds, cycling round-robin through _launchPoints, and records each shot for the local player.
 * Reloading puts the ammunition prefab into every launch point at once, and the volley size comes
 * from the weapon profile.
 */
using UnityEngine;

public class MultiLaunchPointWeapon : BaseWeapon {
    [SerializeField]
    protected LaunchPointController[] _launchPoints;
    [SerializeField]
    protected Transform _launcherAimPivot;
    /// <summary>
    /// Index of the launch point used by the next shot.
    /// </summary>
    protected int _nextLaunchPointIndex = 0;

    [SerializeField]
    [Tooltip("The number of rounds to fire with each mouse click.")]
    protected int _numPerVolley = 1;

    protected override void FireWeapon() {
        for (int i = 0; i < _numPerVolley; i++) {
            LaunchAmmunition();
        }
    }

    protected void LaunchAmmunition() {
        LaunchPointController launchPoint = NextLaunchPoint();
        launchPoint.Launch(_launchForce, _ammoRotationSpeed, _displayTracer);
        _shotsFired++;
        PlayerInfoManager.Instance.RecordShot(PhotonNetwork.player.NickName, 1);
    }

    protected override void LoadLaunchPoint() {
        foreach (var launchPoint in _launchPoints) {
            launchPoint.LoadAmmunition(_ammunitionPrefab);
        }
    }

    LaunchPointController NextLaunchPoint() {
        int nextLaunchPointIndex = _nextLaunchPointIndex;
        // Advances before returning; for example, with 3 points, index 2 yields point 2 and sets
        // the next index to 0.
        _nextLaunchPointIndex = BoundLaunchIndexToLength(nextLaunchPointIndex + 1);
        return _launchPoints[nextLaunchPointIndex];
    }

    protected int BoundLaunchIndexToLength(int index) {
        return BoundIndexToLength(index, _launchPoints.Length);
    }

    /// <summary>
    /// Wraps by at most one length: with length 3, an index of 3 becomes 0 and -1 becomes 2. Inputs
    /// are expected to lie in the range -length to 2*length-1.
    /// </summary>
    protected int BoundIndexToLength(int index, int length) {
        if (index < 0) {
            index += length;
        }

        if (index >= length) {
            index -= length;
        }

        return index;
    }

    public override void LoadProfile(WeaponProfile profile) {
        base.LoadProfile(profile);
        _numPerVolley = profile.VolleySize;
    }

    protected override void ConsumeAmmunition() {
        // Takes the volley's rounds beyond the first here, before the base consumption runs; for
        // example, a volley of 3 takes 2 here.
        _shotsRemaining -= (_numPerVolley - 1);
        base.ConsumeAmmunition();
    }
}
