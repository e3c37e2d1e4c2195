using System;
using System.Linq;

namespace Chimera.Core
{
    public static class KoReflectionTools
    {
        /// <summary>
        /// The type with this full name in any assembly loaded beside this one; null when there is none, unless
        /// throwOnError is set.
        /// </summary>
        public static Type GetTypeByName(string fullName, bool throwOnError)
        {
            Type type = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(KoReflectionTools).Assembly).Assemblies.Select(a => a.GetType(fullName, false)).FirstOrDefault(t => t != null);
            if (type == null && throwOnError)
            {
                throw new TypeLoadException("No loaded assembly holds the type " + fullName);
            }
            return type;
        }
    }
}
