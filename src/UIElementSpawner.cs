using System.Linq;
using UnityEngine;

/// <summary>
/// The canvases UI elements are spawned on.
/// </summary>
public enum UICanvasType
{
    Popup
}

/// <summary>
/// Spawns UI elements on the canvas of their kind: the scene's canvas named after it ("PopupCanvas"),
/// made when the scene has none.
/// </summary>
public static class UIElementSpawner
{
    /// <summary>
    /// The element becomes the canvas's last child, so it is drawn over the others.
    /// </summary>
    public static GameObject CreateElementRenderedOnTop(GameObject prefab, UICanvasType canvasType)
    {
        GameObject element = Object.Instantiate(prefab, GetCanvas(canvasType).transform, false);
        element.transform.SetAsLastSibling();
        return element;
    }

    private static Canvas GetCanvas(UICanvasType canvasType)
    {
        string canvasName = canvasType + "Canvas";
        Canvas canvas = Object.FindObjectsOfType<Canvas>().FirstOrDefault(c => c.name == canvasName);
        if (canvas == null)
        {
            canvas = new GameObject(canvasName).AddComponent<Canvas>();
        }
        return canvas;
    }
}
