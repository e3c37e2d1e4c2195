using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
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
            PlayFab.PlayFabTitle.Reset();
            PhotonServer.Reset();
            BestHTTP.SocketIO.Server.ApiServer.Reset();
        }

        public virtual void Dispose()
        {
            UnityHost.Reset();
            PlayFab.PlayFabTitle.Reset();
            PhotonServer.Reset();
            BestHTTP.SocketIO.Server.ApiServer.Reset();
            if (Directory.Exists(DataPath))
            {
                Directory.Delete(DataPath, true);
            }
        }

        /// <summary>
        /// The game keeps its managers in static state, as one program run would. A test that starts
        /// the game calls this first: it runs the same test again in a fresh load of the game's
        /// assemblies, as a new program start, and returns true to the caller, whose body is then done.
        /// </summary>
        protected bool RunInFreshProgram([CallerMemberName] string test = null)
        {
            if (AssemblyLoadContext.GetLoadContext(GetType().Assembly) != AssemblyLoadContext.Default)
            {
                return false;
            }
            var program = new FreshProgram();
            Type type = program.LoadFromAssemblyPath(GetType().Assembly.Location).GetType(GetType().FullName);
            var instance = (IDisposable)Activator.CreateInstance(type);
            try
            {
                type.GetMethod(test).Invoke(instance, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            finally
            {
                instance.Dispose();
            }
            return true;
        }

        private class FreshProgram : AssemblyLoadContext
        {
            private static readonly string[] Fresh = { "Game", "Stubs", "Example", "Game.Tests" };

            protected override Assembly Load(AssemblyName name)
            {
                return Array.IndexOf(Fresh, name.Name) < 0 ? null : LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
            }
        }

        /// <summary>Boots the game from its boot scene, as a player starts it, and runs until it is in the lobby and ready holds too.</summary>
        protected static void BootToLobby(Func<bool> ready)
        {
            UnityHost.RegisterScene(Example.BootScene.Name, Example.BootScene.Build);
            UnityEngine.SceneManagement.SceneManager.LoadScene(Example.BootScene.Name);
            Xunit.Assert.True(UnityHost.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Lobby" && ready(), 4000));
        }

        /// <summary>A component on a new object under the parent, as the scene holds it.</summary>
        protected static T Add<T>(string name, Component parent = null) where T : Component
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent.transform, false);
            }
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>Sets a serialized field, as the scene or the inspector would.</summary>
        protected static void SetField(object target, string name, object value)
        {
            Example.BootScene.SetField(target, name, value);
        }
    }
}
