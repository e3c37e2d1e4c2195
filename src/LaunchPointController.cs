/*
 * Spawns ammunition at this transform. In a Photon room it network-instantiates the loaded prefab
 * with launch force, rotation speed, tracer flag and current accuracy packed as instantiation
 * data. Offline it creates a local copy and launches it at once. LoadAmmunition must be called
 * first.
 */
using UnityEngine;

public class LaunchPointController : MonoBehaviour
{
	private Ammunition _ammunitionPrefab;

	public void LoadAmmunition(Ammunition ammunitionPrefab)
	{
		_ammunitionPrefab = ammunitionPrefab;
	}

	public void Launch(float launchForce, float rotationSpeed, bool displayTracer)
	{
		var accuracy = GameModeUIManager.Accuracy;
		if (PhotonNetwork.inRoom)
		{
			var data = new AmmunitionNetworkData(transform.position, launchForce, rotationSpeed, displayTracer, accuracy);
			PhotonNetwork.Instantiate(_ammunitionPrefab.name, transform.position, transform.rotation, 0, data.ToData());
		}
		else
		{
			//For Local... testing etc
			var ammo = Instantiate(_ammunitionPrefab, transform.position, transform.rotation);
			ammo.Launch(launchForce, displayTracer);
		}
	}
}
