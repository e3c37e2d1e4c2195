// Stand-in for UnityEngine's AndroidJavaObject and AndroidJavaClass on a desktop player: there is no Java bridge, so making one throws.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Every member except Dispose throws PlatformNotSupportedException, the constructors included,
    /// where Unity's Android player would call into Java.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw NoBridge();
        }

        public T Get<T>(string fieldName)
        {
            throw NoBridge();
        }

        public T GetStatic<T>(string fieldName)
        {
            throw NoBridge();
        }

        public void Call(string methodName, params object[] args)
        {
            throw NoBridge();
        }

        public T Call<T>(string methodName, params object[] args)
        {
            throw NoBridge();
        }

        public void Dispose()
        {
        }

        private static Exception NoBridge()
        {
            return new PlatformNotSupportedException("The Android Java bridge exists only on an Android player (this is " + Application.platform + ").");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
