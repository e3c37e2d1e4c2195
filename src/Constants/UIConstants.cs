/*
 * Screen scaling ratios against a 1920x1080 reference resolution, plus the ally and opponent team
 * colours.
 */
using UnityEngine;

namespace Constants
{
    public static class UIConstants
    {
        public static readonly Vector2 REFERENCE_RESOLUTION = new Vector2(1920f, 1080f);

        public static Vector2 REFERENCE_OVER_CURRENT_SCREEN
        {
            // Recomputed from the live screen size on every read; on 1280x720 this is (1.5, 1.5),
            // the inverse of CURRENT_SCREEN_OVER_REFERENCE.
            get { return new Vector2(REFERENCE_RESOLUTION.x / Screen.width, REFERENCE_RESOLUTION.y / Screen.height); }
        }

        public static Vector2 CURRENT_SCREEN_OVER_REFERENCE
        {
            get { return new Vector2(Screen.width / REFERENCE_RESOLUTION.x, Screen.height / REFERENCE_RESOLUTION.y); }
        }
    }

    public static class TeamConstants
    {
        public static readonly Color AllyColor = new Color(0.2f, 0.6f, 1f, 1f);
        public static readonly Color OpponentColor = new Color(1f, 0.3f, 0.2f, 1f);
    }
}
