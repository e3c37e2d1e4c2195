// Stand-in for UnityEngine's QualitySettings: Unity's six default quality levels, each setting the values it presets.
using System.Linq;

namespace UnityEngine
{
    public enum AnisotropicFiltering
    {
        Disable,
        Enable,
        ForceEnable
    }

    public enum ShadowResolution
    {
        Low,
        Medium,
        High,
        VeryHigh
    }

    public static class QualitySettings
    {
        /// <summary>
        /// A level here holds only five settings, while Unity's levels also preset others, such as
        /// shadow distance and pixel light count.
        /// </summary>
        private struct Level
        {
            public string Name;
            public int TextureLimit;
            public AnisotropicFiltering Anisotropic;
            public int AntiAliasing;
            public ShadowResolution Shadows;
            public int VSync;
        }

        private static readonly Level[] s_levels =
        {
            new Level { Name = "Very Low", TextureLimit = 1, Anisotropic = AnisotropicFiltering.Disable, AntiAliasing = 0, Shadows = ShadowResolution.Low, VSync = 0 },
            new Level { Name = "Low", TextureLimit = 0, Anisotropic = AnisotropicFiltering.Disable, AntiAliasing = 0, Shadows = ShadowResolution.Low, VSync = 0 },
            new Level { Name = "Medium", TextureLimit = 0, Anisotropic = AnisotropicFiltering.Enable, AntiAliasing = 0, Shadows = ShadowResolution.Low, VSync = 1 },
            new Level { Name = "High", TextureLimit = 0, Anisotropic = AnisotropicFiltering.Enable, AntiAliasing = 0, Shadows = ShadowResolution.Medium, VSync = 1 },
            new Level { Name = "Very High", TextureLimit = 0, Anisotropic = AnisotropicFiltering.ForceEnable, AntiAliasing = 2, Shadows = ShadowResolution.High, VSync = 1 },
            new Level { Name = "Ultra", TextureLimit = 0, Anisotropic = AnisotropicFiltering.ForceEnable, AntiAliasing = 2, Shadows = ShadowResolution.High, VSync = 1 }
        };

        private static int s_level;
        private static int s_antiAliasing;
        private static int s_vSyncCount;

        static QualitySettings()
        {
            SetQualityLevel(s_levels.Length - 1);
        }

        public static string[] names
        {
            get { return s_levels.Select(l => l.Name).ToArray(); }
        }

        public static AnisotropicFiltering anisotropicFiltering { get; set; }

        public static ShadowResolution shadowResolution { get; set; }

        public static int masterTextureLimit { get; set; }

        /// <summary>MSAA samples: 0, 2, 4 or 8; other values round down to one of these.</summary>
        public static int antiAliasing
        {
            get { return s_antiAliasing; }
            set { s_antiAliasing = value >= 8 ? 8 : value >= 4 ? 4 : value >= 2 ? 2 : 0; }
        }

        public static int vSyncCount
        {
            get { return s_vSyncCount; }
            set { s_vSyncCount = Mathf.Clamp(value, 0, 4); }
        }

        public static int GetQualityLevel()
        {
            return s_level;
        }

        /// <summary>Switches to the level (clamped to the list) and applies its preset values.</summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            // applyExpensiveChanges is ignored and every preset value, anti-aliasing included, is
            // applied at once, whereas Unity defers such costly changes when it is false.
            s_level = Mathf.Clamp(index, 0, s_levels.Length - 1);
            Level level = s_levels[s_level];
            masterTextureLimit = level.TextureLimit;
            anisotropicFiltering = level.Anisotropic;
            antiAliasing = level.AntiAliasing;
            shadowResolution = level.Shadows;
            vSyncCount = level.VSync;
        }
    }
}
