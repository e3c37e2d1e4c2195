// Stand-in for Rewired's ComponentControls.TouchControl: an on-screen touch control the touch HUD shows or hides (no touch screen here).
using UnityEngine;

namespace Rewired.ComponentControls
{
    public class TouchControl : MonoBehaviour
    {
    }
}
