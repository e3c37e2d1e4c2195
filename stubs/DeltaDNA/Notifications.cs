// Stand-in for the DeltaDNA SDK's IosNotifications and AndroidNotifications: push registration helpers tied to an SDK object (no push service here).
using UnityEngine;

namespace DeltaDNA
{
    public class IosNotifications : MonoBehaviour
    {
        public DDNA instance;
    }

    public class AndroidNotifications : MonoBehaviour
    {
        public DDNA instance;
    }
}
