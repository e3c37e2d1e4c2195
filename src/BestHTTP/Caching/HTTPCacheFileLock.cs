/*
 * Hands out one shared lock object per Uri so that callers can lock on it. A single static
 * SyncRoot guards the dictionary, so Acquire, Remove and Clear can be called from any thread.
 */
using System;
using System.Collections.Generic;

namespace BestHTTP.Caching {
    /// <summary>
    /// Use this cache lock instead of lock(Uri) to be thread-safe.
    /// </summary>
    internal sealed class HTTPCacheFileLock {
        private static Dictionary<Uri, object> FileLocks = new Dictionary<Uri, object>();
        private static object SyncRoot = new object();

        /// <summary>
        /// Calls with an equal Uri return the same object until Remove or Clear drops it; after
        /// that the next call creates a fresh object.
        /// </summary>
        internal static object Acquire(Uri uri) {
            lock (SyncRoot) {
                object fileLock;
                if (!FileLocks.TryGetValue(uri, out fileLock))
                    FileLocks.Add(uri, fileLock = new object());

                return fileLock;
            }
        }

        /// <summary>
        /// Removing a Uri that isn't stored does nothing.
        /// </summary>
        internal static void Remove(Uri uri) {
            lock (SyncRoot) {
                if (FileLocks.ContainsKey(uri))
                    FileLocks.Remove(uri);
            }
        }

        internal static void Clear() {
            lock (SyncRoot)
                FileLocks.Clear();
        }
    }
}
