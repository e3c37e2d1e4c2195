/*
 * A MovableController subclass with no members of its own.
 */
using DG.Tweening;
using UnityEngine;

public class TankMovementController : MovableController
{

}
