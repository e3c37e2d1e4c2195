/*
 * These are class attributes that describe modules. The loader reads the priority and platforms
 * attributes on plain-object module classes, and reads the name attribute when it logs a failed
 * load.
 */
using System;

namespace Chimera.Core
{
    /// <summary>
    /// Used in the loader's failure message in place of the class name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class KoModuleNameAttribute : Attribute
    {
        public KoModuleNameAttribute(string name)
        {
            this.name = name;
        }

        public string name { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class KoModuleGuidAttribute : Attribute
    {
        /// <summary>
        /// new Guid throws FormatException for a string that is not in a GUID format, and the error
        /// surfaces when the attribute is read.
        /// </summary>
        public KoModuleGuidAttribute(string guid)
        {
            this.guid = new Guid(guid);
        }

        public Guid guid { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class KoModuleDescriptionAttribute : Attribute
    {
        public KoModuleDescriptionAttribute(string description)
        {
            this.description = description;
        }

        public string description { get; private set; }
    }

    /// <summary>
    /// Modules load from the lowest priority up (0 when not given).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class KoModulePriorityAttribute : Attribute
    {
        /// <summary>
        /// Read only for plain-object modules. A GameObject module's order comes from its
        /// loadPriority property instead.
        /// </summary>
        public KoModulePriorityAttribute(int priority)
        {
            this.priority = priority;
        }

        public int priority { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class KoModuleEnabledByDefaultAttribute : Attribute
    {
    }

    /// <summary>
    /// The platforms the module runs on, as KoProjectSettings.GetCurrentPlatform(true) names them; the
    /// loader skips it elsewhere.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class KoModuleSupportedPlatformsAttribute : Attribute
    {
        /// <summary>
        /// With no names given, the array is empty rather than null.
        /// </summary>
        public KoModuleSupportedPlatformsAttribute(params string[] platforms)
        {
            this.platforms = platforms;
        }

        public string[] platforms { get; private set; }
    }
}
