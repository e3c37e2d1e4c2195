// Stand-ins for Unity namespaces that the game's scripts name in `using` lines only.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On
    }
}
