/*
 * Names the saved graphics, control and audio settings; since each name is its PlayerPrefs key,
 * renaming a member loses the value stored under the old key.
 */
namespace Constants
{
    public static class PlayerPrefConstants
    {
        /// <summary>
        /// Saved settings; each name's ToString() is its PlayerPrefs key.
        /// </summary>
        public enum GameSettings
        {
            QualityLevel,
            Resolution,
            Fullscreen,
            HighQualityToggle,
            CrosshairSize,
            Sensitivity,
            InvertXAxis,
            InvertYAxis,
            CameraLockToggle,
            MusicVolume,
            SoundEffectsVolume,
            AnisotropicFiltering,
            AntiAliasing,
            ShadowResolution,
            TextureQuality,
            VSync
        }
    }
}
