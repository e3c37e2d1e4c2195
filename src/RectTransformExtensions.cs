using UnityEngine;

public static class RectTransformExtensions
{
    public static void UpdateY(this RectTransform rectTransform, float y)
    {
        rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, y);
    }

    /// <summary>
    /// Moves the rect's corners onto its anchors, so it fills the anchored area.
    /// </summary>
    public static void CornersToAnchors(this RectTransform rectTransform)
    {
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;
    }

    public static float GetWidth(this RectTransform rectTransform)
    {
        return rectTransform.rect.width;
    }

    public static float GetHeight(this RectTransform rectTransform)
    {
        return rectTransform.rect.height;
    }
}
