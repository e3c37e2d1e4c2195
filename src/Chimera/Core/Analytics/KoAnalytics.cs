using System;
using System.Collections.Generic;
using System.Linq;

namespace Chimera.Core.Analytics
{
    /// <summary>
    /// Sends each analytics call to every registered destination. The result is Queued when any
    /// destination queued it, else NotReady when any (or none at all) was not ready, else Unsupported.
    /// </summary>
    public static class KoAnalytics
    {
        private static readonly List<IAnalyticDestination> _destinations = new List<IAnalyticDestination>();

        public static void RegisterDestination(IAnalyticDestination destination)
        {
            if (!_destinations.Contains(destination))
            {
                _destinations.Add(destination);
            }
        }

        public static AnalyticResult CustomEvent(string eventName, Dictionary<string, object> eventData)
        {
            return SendToAll(destination => destination.LogCustomEvent(eventName, eventData));
        }

        public static AnalyticResult SetProfileAttribute(UserAttributes attribute, object value)
        {
            return SendToAll(destination => destination.SetProfileAttribute(attribute, value));
        }

        private static AnalyticResult SendToAll(Func<IAnalyticDestination, AnalyticResult> send)
        {
            _destinations.RemoveAll(d => d is UnityEngine.Object && (UnityEngine.Object)d == null);
            List<AnalyticResult> results = _destinations.ToArray().Select(send).ToList();
            if (results.Contains(AnalyticResult.Queued))
            {
                return AnalyticResult.Queued;
            }
            return results.Count == 0 || results.Contains(AnalyticResult.NotReady) ? AnalyticResult.NotReady : AnalyticResult.Unsupported;
        }
    }
}
