using System;

namespace Chimera.Core
{
    /// <summary>
    /// Shows a [Flags] enum field as a mask in the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EnumMaskAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks what is obsolete from this version of the Chimera SDK on.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class ObsoleteInSdkVersionAttribute : Attribute
    {
        public ObsoleteInSdkVersionAttribute(string version)
        {
            this.version = new Version(version);
        }

        public Version version { get; private set; }
    }
}
