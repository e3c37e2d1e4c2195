using UnityEngine;

namespace Chimera.Core
{
    public static class KoProjectSettings
    {
        /// <summary>
        /// The name of the platform the game runs on: "iOS", "Android", "Windows", "OSX" or "Linux"; in
        /// the editor "Editor" when editorIsPlatform is set, else the editor's system.
        /// </summary>
        public static string GetCurrentPlatform(bool editorIsPlatform)
        {
            if (Application.isEditor && editorIsPlatform)
            {
                return "Editor";
            }
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor:
                    return "OSX";
                case RuntimePlatform.LinuxPlayer:
                case RuntimePlatform.LinuxEditor:
                    return "Linux";
                default:
                    return "Windows";
            }
        }
    }
}
