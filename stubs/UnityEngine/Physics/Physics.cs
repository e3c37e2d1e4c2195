// Stand-in for UnityEngine's Physics: plain geometric queries against enabled colliders.
namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
    }
}
