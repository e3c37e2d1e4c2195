using System;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// A fresh engine world per test: no objects, time at zero, PlayerPrefs in an empty temporary folder.
    /// </summary>
    public abstract class TestWorld : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "snails-tests", Guid.NewGuid().ToString("N"));

        protected TestWorld()
        {
            UnityHost.Reset();
            UnityHost.PersistentDataPath = DataPath;
        }

        public virtual void Dispose()
        {
            UnityHost.Reset();
            if (Directory.Exists(DataPath))
            {
                Directory.Delete(DataPath, true);
            }
        }

        /// <summary>Sets a serialized field, as the scene or the inspector would.</summary>
        protected static void SetField(object target, string name, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }
    }
}
