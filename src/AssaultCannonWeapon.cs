/*
 * Inherits all firing behaviour from MultiLaunchPointWeapon and adds no members.
 */
using UnityEngine;

public class AssaultCannonWeapon : MultiLaunchPointWeapon
{

}
