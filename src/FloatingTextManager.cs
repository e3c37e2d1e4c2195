using UnityEngine;

/// <summary>
/// Spawns floating labels on the HUD, from a screen position or from a world position seen by the
/// main camera.
/// </summary>
public class FloatingTextManager : Utils.MonoBehaviourSingleton<FloatingTextManager>
{
    public enum FloatSpace
    {
        Worldspace,
        Screenspace
    }

    [SerializeField] private FloatingText _floatingTextPrefab;

    public void DisplayFloatingText(string text, Color color, Vector3 position, FloatSpace space, bool floatsUp)
    {
        Spawn().SetText(ToScreen(position, space), text, color, floatsUp);
    }

    public void DisplayFloatingText(string text, Color color, Sprite icon, Vector3 position, FloatSpace space, bool floatsUp)
    {
        Spawn().SetText(ToScreen(position, space), text, color, icon, floatsUp);
    }

    private FloatingText Spawn()
    {
        return Instantiate(_floatingTextPrefab, transform);
    }

    private static Vector3 ToScreen(Vector3 position, FloatSpace space)
    {
        return space == FloatSpace.Worldspace ? Camera.main.WorldToScreenPoint(position) : position;
    }
}
