using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The canvas layers that UI elements are spawned on.
/// </summary>
public enum UICanvasType
{
    Popup
}

/// <summary>
/// Spawns UI elements on the canvas of their layer, made on first use and kept across scenes.
/// </summary>
public static class UIElementSpawner
{
    private static readonly Dictionary<UICanvasType, Canvas> _canvases = new Dictionary<UICanvasType, Canvas>();

    /// <summary>
    /// The copy becomes the last child of its canvas, so it renders above the elements already there.
    /// </summary>
    public static GameObject CreateElementRenderedOnTop(GameObject prefab, UICanvasType canvasType)
    {
        GameObject element = Object.Instantiate(prefab, GetCanvas(canvasType).transform, false);
        return element;
    }

    private static Canvas GetCanvas(UICanvasType canvasType)
    {
        Canvas canvas;
        if (!_canvases.TryGetValue(canvasType, out canvas) || canvas == null)
        {
            var canvasObject = new GameObject(canvasType + "Canvas");
            canvas = canvasObject.AddComponent<Canvas>();
            Object.DontDestroyOnLoad(canvasObject);
            _canvases[canvasType] = canvas;
        }
        return canvas;
    }
}
