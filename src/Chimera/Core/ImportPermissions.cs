using System;

namespace Chimera.Core
{
    [Flags]
    public enum ImportFlags
    {
        /// <summary>
        /// The module declares what it needs by other means (it registers itself).
        /// </summary>
        USE_ATTRIBUTES = 1 << 0,
        KoSaveSystem_Load = 1 << 1,
        KoSaveSystem_Save = 1 << 2
    }

    /// <summary>
    /// The framework systems a module declares that it uses.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ImportPermissionsAttribute : Attribute
    {
        public ImportPermissionsAttribute(ImportFlags flags, params Type[] systems)
        {
            this.flags = flags;
            this.systems = systems;
        }

        public ImportFlags flags { get; private set; }
        public Type[] systems { get; private set; }
    }
}
