/*
 * A weapon that fires from one launch point. Loading puts the ammunition prefab into that point,
 * and each fire launches one round, counts it and records the shot for the local player.
 */
using UnityEngine;

public class SingleLaunchPointWeapon : BaseWeapon {
    [SerializeField]
    protected LaunchPointController _launchPoint;

    protected override void LoadLaunchPoint() {
        _launchPoint.LoadAmmunition(_ammunitionPrefab);
    }

    protected override void FireWeapon() {
        _launchPoint.Launch(_launchForce, _ammoRotationSpeed, _displayTracer);
        _shotsFired++;
        PlayerInfoManager.Instance.RecordShot(PhotonNetwork.player.NickName, 1);
    }

    public override void LoadProfile(WeaponProfile profile) {
        base.LoadProfile(profile);
    }
}
