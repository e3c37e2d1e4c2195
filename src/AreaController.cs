using UnityEngine;

/// <summary>
/// A trigger volume that tells which snail came in, stays or went out.
/// </summary>
public abstract class AreaController : PresenceTrigger
{
    public abstract void OnEnterArea(SnailController snail);

    public abstract void OnExitArea(SnailController snail);

    public abstract void OnStayArea(SnailController snail);

    protected override void PresenceEntered(Collider other)
    {
        SnailController snail = other.GetComponentInParent<SnailController>();
        if (snail != null)
        {
            OnEnterArea(snail);
        }
    }

    protected override void PresenceStillHere(Collider other)
    {
        SnailController snail = other.GetComponentInParent<SnailController>();
        if (snail != null)
        {
            OnStayArea(snail);
        }
    }

    protected override void PresenceExited(Collider other)
    {
        SnailController snail = other.GetComponentInParent<SnailController>();
        if (snail != null)
        {
            OnExitArea(snail);
        }
    }
}
