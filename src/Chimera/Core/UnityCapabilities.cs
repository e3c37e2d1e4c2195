namespace Chimera.Core
{
    public static class UnityCapabilities
    {
        /// <summary>
        /// Whether this engine has sprite atlases (UnityEngine.U2D.SpriteAtlas).
        /// </summary>
        public static bool supportsSpriteAtlases
        {
            get { return KoReflectionTools.GetTypeByName("UnityEngine.U2D.SpriteAtlas", false) != null; }
        }
    }
}
