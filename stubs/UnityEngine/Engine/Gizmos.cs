// Stand-in for UnityEngine's Gizmos and GUILayout: editor and debug drawing, which a headless player never shows.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public static class GUILayout
    {
        /// <summary>Returns the text unchanged: nobody types into an immediate-mode field here.</summary>
        public static string TextField(string text)
        {
            return text;
        }
    }
}
