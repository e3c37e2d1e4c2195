using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Takes the hits its sections receive and raises Damaged on the owner's copy (sent there by RPC
/// from the client whose projectile hit). The owner counts hits only after Init, and none while
/// disabled.
/// </summary>
public class DamageableController : Photon.MonoBehaviour
{
    [SerializeField]
    private List<DamageableSection> _sections;

    private bool _isInitialized;

    public event Action<float, PhotonPlayer, Vector3> Damaged;

    public void Init()
    {
        _isInitialized = true;
    }

    /// <summary>
    /// The local player's own sections stop being hit by its own shots, which are worked out on
    /// this client.
    /// </summary>
    public void DisableForLocalPlayer()
    {
        foreach (var section in _sections)
        {
            section.SectionCollider.enabled = false;
        }
    }

    public void TakeDamage(float damage, PhotonPlayer damager, Vector3 hitPoint)
    {
        if (!PhotonNetwork.inRoom || photonView.isMine)
        {
            DamagedRPC(damage, damager, hitPoint);
        }
        else
        {
            photonView.RPC("DamagedRPC", photonView.owner, damage, damager, hitPoint);
        }
    }

    [PunRPC]
    private void DamagedRPC(float damage, PhotonPlayer damager, Vector3 hitPoint)
    {
        if (_isInitialized && enabled && Damaged != null)
        {
            Damaged(damage, damager, hitPoint);
        }
    }
}
