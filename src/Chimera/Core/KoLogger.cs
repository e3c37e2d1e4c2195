/*
 * Each method picks a Unity log level and passes the text through Format first, except the
 * one-argument LogError and LogException. Debug and Log both go to Unity's plain Debug.Log.
 */
using System;
using UnityEngine;

namespace Chimera.Core
{
    /// <summary>
    /// The framework's log: each line goes to Unity's log, prefixed with its category.
    /// </summary>
    public static class KoLogger
    {
        public static void Debug(string category, string message)
        {
            UnityEngine.Debug.Log(Format(category, message));
        }

        public static void Log(string category, string message)
        {
            UnityEngine.Debug.Log(Format(category, message));
        }

        public static void LogWarning(string category, string message)
        {
            UnityEngine.Debug.LogWarning(Format(category, message));
        }

        /// <summary>
        /// The format is expanded before the category is added, so braces in the category are left
        /// as they are. A placeholder with no matching argument makes string.Format throw.
        /// </summary>
        public static void LogWarningFormat(string category, string format, params object[] args)
        {
            LogWarning(category, string.Format(format, args));
        }

        /// <summary>
        /// Goes to Unity as it is, with no bracketed category.
        /// </summary>
        public static void LogError(string message)
        {
            UnityEngine.Debug.LogError(message);
        }

        public static void LogError(string category, string message)
        {
            UnityEngine.Debug.LogError(Format(category, message));
        }

        public static void LogErrorFormat(string category, string format, params object[] args)
        {
            LogError(category, string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            UnityEngine.Debug.LogException(exception);
        }

        /// <summary>
        /// For example, category "Loader" and message "done" give "[Loader] done".
        /// </summary>
        private static string Format(string category, string message)
        {
            return "[" + category + "] " + message;
        }
    }
}
