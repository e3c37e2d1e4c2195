using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// Sets the active state only when it differs; a missing (or destroyed) object is skipped,
    /// with a warning when asked.
    /// </summary>
    public static void TrySetActive(this GameObject gameObject, bool active, bool warnIfMissing = false)
    {
        if (gameObject == null)
        {
            if (warnIfMissing)
            {
                Debug.LogWarning("TrySetActive: the object is missing.");
            }
            return;
        }
        if (gameObject.activeSelf != active)
        {
            gameObject.SetActive(active);
        }
    }
}
