/*
 * Requires a DepthOfField effect on this object and keeps a serialized reference to it.
 */
using Snails;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[RequireComponent(typeof(DepthOfField))]
public class DepthOfFieldToggler : MonoBehaviour
{
    [SerializeField] private DepthOfField _dof;

    private void Reset()
    {
    }
}
