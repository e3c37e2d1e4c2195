// Stand-in for Rewired's InputManager: the boot scene's Rewired object; when it wakes, input starts fresh (nothing held, default maps).
using UnityEngine;

namespace Rewired
{
    public class InputManager : MonoBehaviour
    {
        private static InputManager s_active;

        private void Awake()
        {
            if (s_active != null && s_active != this)
            {
                Debug.LogWarning("Rewired: A Rewired Input Manager is already running. This one is destroyed.");
                Destroy(gameObject);
                return;
            }
            s_active = this;
            DontDestroyOnLoad(gameObject);
            ReInput.Initialize();
        }

        private void OnDestroy()
        {
            if (ReferenceEquals(s_active, this))
            {
                s_active = null;
            }
        }
    }
}
