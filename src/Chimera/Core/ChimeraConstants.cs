using UnityEngine;

namespace Chimera.Core
{
    public static class ChimeraConstants
    {
        /// <summary>
        /// The player's version (Unity's Application.version).
        /// </summary>
        public static Version gameVersion
        {
            get { return new Version(Application.version); }
        }

        /// <summary>
        /// A release build, not a development build.
        /// </summary>
        public static bool isProductionBuild
        {
            get { return !Debug.isDebugBuild; }
        }
    }
}
