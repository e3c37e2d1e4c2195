/*
 * Defines the base asset type for one sign-in provider used with PlayFab: inspector flags govern
 * account creation, cloud-save loading, aborting during cloud conflicts and use in development
 * builds, while subclasses supply platform support, connection state and the operations
 * themselves. Every operation reports back through a callback instead of a return value, and the
 * account operations work against a supplied IPFAuthenticationClient.
 */
using UnityEngine;
using Chimera.Core;

namespace Chimera.Unity.PlayFab
{
    public abstract class KoAuthenticationSource : ScriptableObject
    {
        [Tooltip("Is an account for this authentication source allowed to be created if it doesn't exist")]
        public bool allowAccountCreation = false;
        [Tooltip("Should KoSaveSystem try to load cloud saves from this account")]
        public bool allowCloudSaves = false;
        [Tooltip("Is the user allowed to abort the link/login request during a cloud conflict")]
        public bool canAbortFromCloudConflict;
        [Tooltip("Can this authentication source be used in development builds")]
        public bool allowInDevelopmentBuilds = false;

        public abstract bool isPlatformSupported { get; }
        public abstract bool isConnected { get; }

        public delegate void StatusRequestCallback(bool successful, bool result);
        public abstract void IsLinkedToAccount(bool useCache, IPFAuthenticationClient playFabClient, StatusRequestCallback callback);

        public delegate void LinkRequestCallback(bool successful, bool alreadyExists);
        public abstract void LinkToAccount(IPFAuthenticationClient playFabClient, LinkRequestCallback callback);

        public delegate void ProcessRequestCallback(bool successful);
        public abstract void UnlinkFromAccount(IPFAuthenticationClient playFabClient, ProcessRequestCallback callback);

        public abstract void LoginToAccount(IPFAuthenticationClient playFabClient, ProcessRequestCallback callback);

        /// <summary>
        /// Unlike the account operations above, Connect and Disconnect take no PlayFab client.
        /// </summary>
        public abstract void Connect(ProcessRequestCallback callback);
        public abstract void Disconnect();
    }
}
