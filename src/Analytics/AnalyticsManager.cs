/*
 * Static gateway that sends analytics events through KoAnalytics.CustomEvent. Init must run before
 * SetProfileId, because SetProfileId writes to the stored DeltaDNA component: it gives the
 * component a callback that returns the stored id, enables it, sets the user attribute and records
 * a login. DeInit records a logout and then a game-ended event.
 */
using Chimera.Core.Analytics;
using Chimera.Unity.LiveOps;
using UnityEngine;

namespace Analytics
{
    public static class AnalyticsManager
    {
        private static KoDeltaDnaAPI _koDeltaDnaAPI = null;
        private static string _serviceId;

        public static void Init(KoDeltaDnaAPI koDeltaDnaAPI)
        {
            _koDeltaDnaAPI = koDeltaDnaAPI;
        }

        public static void DeInit()
        {
            RecordLoggedOut();
            RecordEvent(new Schemas.GameEndedEvent());
        }

        static string GetUserId()
        {
            return _serviceId;
        }

        public static void SetProfileId(string serviceId)
        {
            _serviceId = serviceId;
            // The component reads the id through this delegate, so a later call that changes
            // _serviceId changes what it sees without reassigning the delegate.
            _koDeltaDnaAPI.getUserID = GetUserId;
            _koDeltaDnaAPI.enabled = true;
            KoAnalytics.SetProfileAttribute(UserAttributes.UserID, _serviceId);

            RecordLoggedIn();
        }

        public static void RecordLoggedIn()
        {
            RecordEvent(new Schemas.LoggedInEvent());
        }

        public static void RecordLoggedOut()
        {
            RecordEvent(new Schemas.LoggedOutEvent());
        }

        /// <summary>
        /// Only the parameter dictionary from ToDictionary is sent, under the event's Name.
        /// </summary>
        public static void RecordEvent(Schemas.BaseAnalyticsEvent analyticsEvent)
        {
            KoAnalytics.CustomEvent(analyticsEvent.Name, analyticsEvent.ToDictionary());
        }
    }
}
