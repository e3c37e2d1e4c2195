// Stand-in for Unity UI's LayoutRebuilder (layout is not computed, so a rebuild changes nothing).
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
