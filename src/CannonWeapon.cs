/*
 * Inherits all firing behaviour from SingleLaunchPointWeapon and adds no members.
 */
using UnityEngine;

public class CannonWeapon : SingleLaunchPointWeapon
{
}
