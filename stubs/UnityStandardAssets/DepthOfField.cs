// Stand-in for Unity's Standard Assets image effects: the depth-of-field effect component, which renders nothing here.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [RequireComponent(typeof(Camera))]
    public class DepthOfField : MonoBehaviour
    {
    }
}
