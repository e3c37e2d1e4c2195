/*
 * Selects one of four gizmo shapes, a wire or solid sphere or cube.
 */
namespace ExitGames.Client.GUI
{
    public enum GizmoType
    {
        WireSphere, 
        Sphere, 
        WireCube,
        Cube
    }
}
