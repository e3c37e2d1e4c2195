/*
 * A single-launch-point weapon that adds no behaviour to its base.
 */
using UnityEngine;

public class RocketWeapon : SingleLaunchPointWeapon {

}
