// Stand-in for UnityEngine's Time, Debug, Application and Screen.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad
        {
            get { return time - s_levelLoadTime; }
        }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        private static float s_levelLoadTime;
        private static double s_scaledTime, s_fixedTime;

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            // This grows by the simulated step, not by the wall clock that Unity reads, so it
            // keeps pace with unscaledTime.
            realtimeSinceStartup += step;
            deltaTime = step * timeScale;
            time += deltaTime;
            s_scaledTime += deltaTime;
        }

        /// <summary>
        /// True while another fixed step fits in the time so far: Unity runs that many each frame, and
        /// deltaTime reads fixedDeltaTime inside them.
        /// </summary>
        internal static bool NextFixedStep()
        {
            if (s_fixedTime + fixedDeltaTime > s_scaledTime + 1e-6)
            {
                deltaTime = unscaledDeltaTime * timeScale;
                return false;
            }
            s_fixedTime += fixedDeltaTime;
            deltaTime = fixedDeltaTime;
            return true;
        }

        internal static void LevelLoaded()
        {
            s_levelLoadTime = time;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = unscaledTime = realtimeSinceStartup = s_levelLoadTime = 0f;
            s_scaledTime = s_fixedTime = 0d;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        public static bool isDebugBuild
        {
            // This is fixed at false, as in a release player; Unity gives true in the editor and
            // in development builds.
            get { return false; }
        }

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Application.RaiseLog(text, type);
            // Unity writes every message to its log, but here console output depends on UNITY_LOG:
            // errors, asserts and exceptions always print, warnings print when the variable is set
            // to anything, and plain logs print only when it is "1".
            if (type != LogType.Log || Environment.GetEnvironmentVariable("UNITY_LOG") == "1")
            {
                if (type != LogType.Warning || Environment.GetEnvironmentVariable("UNITY_LOG") != null)
                {
                    Console.Error.WriteLine("[" + type + "] " + text);
                }
            }
        }

        public static void Log(object message, Object context = null)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message, Object context = null)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message, Object context = null)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception, Object context = null)
        {
            Write(LogType.Exception, exception);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args));
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write(LogType.Warning, string.Format(format, args));
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, string.Format(format, args));
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true)
        {
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>A desktop player; a test may set a mobile one to run a platform's branch.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isMobilePlatform
        {
            // This stays false even when platform is set to Android or IPhonePlayer; in Unity it
            // follows the device.
            get { return false; }
        }

        /// <summary>A desktop player on a network; a test may set it to NotReachable.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string persistentDataPath
        {
            get { return UnityHost.PersistentDataPath; }
        }

        public static string dataPath
        {
            get { return AppContext.BaseDirectory; }
        }

        public static string version { get; set; } = "1.0";

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        /// <summary>Set once Quit has been asked for: at the end of the frame every behaviour hears OnApplicationQuit and every object is destroyed, and the host ends its run.</summary>
        public static bool HasQuit { get; private set; }

        public static void Quit()
        {
            HasQuit = true;
            UnityHost.QuitAtEndOfFrame = true;
        }

        public static void OpenURL(string url)
        {
        }

        internal static void RaiseLog(string text, LogType type)
        {
            // The stack trace passed is always empty, where Unity can pass the call's stack trace.
            logMessageReceived?.Invoke(text, "", type);
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
        Landscape = 3
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        private static readonly Resolution[] s_resolutions =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 }
        };

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static float dpi
        {
            get { return 96f; }
        }

        public static Resolution[] resolutions
        {
            get { return s_resolutions.ToArray(); }
        }

        /// <summary>In a window this is the desktop's mode (the largest), as in Unity, not the window's size.</summary>
        public static Resolution currentResolution
        {
            get { return fullScreen ? new Resolution { width = width, height = height, refreshRate = 60 } : s_resolutions[s_resolutions.Length - 1]; }
        }

        public static void SetResolution(int newWidth, int newHeight, bool fullscreen)
        {
            // The new size shows at once, while Unity applies a resolution change at the end of
            // the frame.
            width = newWidth;
            height = newHeight;
            fullScreen = fullscreen;
        }
    }
}

namespace UnityEngine
{
    public static class SystemInfo
    {
        /// <summary>A stable id for this machine's user, kept in the persistent data folder like a device id.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = System.IO.Path.Combine(Application.persistentDataPath, "device-id");
                if (!System.IO.File.Exists(file))
                {
                    System.IO.Directory.CreateDirectory(Application.persistentDataPath);
                    // A fresh random id is made whenever this file is missing, so clearing the
                    // persistent data folder changes it; Unity takes the id from the device.
                    System.IO.File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                }
                return System.IO.File.ReadAllText(file);
            }
        }

        public static string deviceModel
        {
            get { return "PC"; }
        }

        public static string operatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }
    }
}
