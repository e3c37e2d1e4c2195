using System.Collections.Generic;
using Chimera.Core.Store;

namespace Chimera.Core.Analytics
{
    public enum AnalyticResult
    {
        Queued,
        NotReady,
        Unsupported
    }

    public enum UserAttributes
    {
        UserID,
        UniqueId
    }

    /// <summary>
    /// An analytics service that KoAnalytics sends to.
    /// </summary>
    public interface IAnalyticDestination
    {
        bool isReady { get; }
        string ProviderID { get; }
        AnalyticResult LogCustomEvent(string eventName, Dictionary<string, object> eventData);
        AnalyticResult LogRevenueTransaction(KoRevenueEvent purchaseEvent);
        AnalyticResult SetCustomProfileAttribute(string attribute, object value);
        AnalyticResult SetProfileAttribute(UserAttributes attribute, object value);
    }
}
