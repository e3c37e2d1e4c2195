using System;
using System.Linq;

namespace Chimera.Core
{
    public static class KoReflectionTools
    {
        /// <summary>
        /// The type with this full name in any loaded assembly; null when there is none, unless
        /// throwOnError is set.
        /// </summary>
        public static Type GetTypeByName(string fullName, bool throwOnError)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName, false)).FirstOrDefault(t => t != null);
            if (type == null && throwOnError)
            {
                throw new TypeLoadException("No loaded assembly holds the type " + fullName);
            }
            return type;
        }
    }
}
