// Stand-in for the DeltaDNA SDK's DDNA: records each event once started (the recorded list is what would be uploaded); engagements come back empty.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DeltaDNA
{
    public class DDNA : MonoBehaviour
    {
        public delegate bool PreprocessEvent(IGameEvent gameEvent);

        private static readonly List<DDNA> s_instances = new List<DDNA>();

        /// <summary>Returning false from any handler drops the event.</summary>
        public event PreprocessEvent OnPreprocessEvent;

        public string gameID { get; set; }
        public string ClientVersion { get; set; }
        public string EnvironmentKey { get; private set; }
        public string CollectURL { get; private set; }
        public string EngageURL { get; private set; }
        public string UserID { get; private set; }
        public string AndroidRegistrationID { get; set; }
        public bool HasStarted { get; private set; }
        public bool newPlayer { get; private set; }

        /// <summary>The stand-in's record of what the SDK would have uploaded, oldest first.</summary>
        public List<RecordedEvent> RecordedEvents { get; } = new List<RecordedEvent>();

        /// <summary>The first SDK object still alive; one is made if there is none, as the SDK's singleton does.</summary>
        public static DDNA Instance
        {
            get
            {
                s_instances.RemoveAll(d => d == null);
                return s_instances.Count > 0 ? s_instances[0] : CreateNew("DeltaDNA");
            }
        }

        public static DDNA CreateNew(string name)
        {
            return new GameObject(name).AddComponent<DDNA>();
        }

        private void Awake()
        {
            s_instances.Add(this);
        }

        private void OnDestroy()
        {
            s_instances.Remove(this);
        }

        /// <summary>A null or empty user ID reuses the one stored for this game, or makes a new one; a user ID not seen before makes a new player.</summary>
        public void StartSDK(string envKey, string collectURL, string engageURL, string userID)
        {
            string key = "DDSDK_USER_ID|" + gameID;
            string stored = PlayerPrefs.GetString(key, null);
            if (string.IsNullOrEmpty(userID))
            {
                userID = string.IsNullOrEmpty(stored) ? Guid.NewGuid().ToString() : stored;
            }
            Begin(envKey, collectURL, engageURL, userID, stored != userID);
            PlayerPrefs.SetString(key, userID);
        }

        public void StartSDK(string envKey, string collectURL, string engageURL, string userID, bool newPlayer)
        {
            Begin(envKey, collectURL, engageURL, string.IsNullOrEmpty(userID) ? Guid.NewGuid().ToString() : userID, newPlayer);
        }

        private void Begin(string envKey, string collectURL, string engageURL, string userID, bool isNewPlayer)
        {
            EnvironmentKey = envKey;
            CollectURL = collectURL;
            EngageURL = engageURL;
            UserID = userID;
            newPlayer = isNewPlayer;
            HasStarted = true;
        }

        public void StopSDK()
        {
            HasStarted = false;
        }

        public void RecordEvent(string eventName, Dictionary<string, object> eventParams)
        {
            var gameEvent = new GameEvent(eventName);
            foreach (KeyValuePair<string, object> pair in eventParams ?? new Dictionary<string, object>())
            {
                gameEvent.AddParam(pair.Key, pair.Value);
            }
            RecordEvent(gameEvent);
        }

        /// <summary>Takes a GameEvent or a Transaction. Before StartSDK (or after StopSDK) the event is dropped with a warning, as the SDK does.</summary>
        public void RecordEvent<T>(T gameEvent) where T : GameEvent<T>
        {
            if (!HasStarted)
            {
                Debug.LogWarning("[DDSDK] Event " + gameEvent.Name + " not recorded: the SDK has not been started.");
                return;
            }
            if (OnPreprocessEvent != null && OnPreprocessEvent.GetInvocationList().Cast<PreprocessEvent>().Any(handler => !handler(gameEvent)))
            {
                return;
            }
            RecordedEvents.Add(new RecordedEvent(gameEvent.Name, (Dictionary<string, object>)gameEvent.AsDictionary()["eventParams"], UserID));
        }

        /// <summary>Answers on the next frame; with no engage server the response is empty (status 200, "{}").</summary>
        public void RequestEngagement(Engagement engagement, Action<Engagement> onCompleted, Action<Exception> onError)
        {
            if (!HasStarted)
            {
                onError?.Invoke(new Exception("The SDK must be started before requesting an engagement."));
                return;
            }
            StartCoroutine(AnswerEngagement(engagement, onCompleted));
        }

        private IEnumerator AnswerEngagement(Engagement engagement, Action<Engagement> onCompleted)
        {
            yield return null;
            engagement.SetResponse(200, "{}");
            onCompleted?.Invoke(engagement);
        }
    }

    /// <summary>An event the stand-in SDK recorded: its name, its parameters and the user it was recorded for.</summary>
    public sealed class RecordedEvent
    {
        public RecordedEvent(string name, Dictionary<string, object> parameters, string userID)
        {
            Name = name;
            Parameters = parameters;
            UserID = userID;
        }

        public string Name { get; }
        public Dictionary<string, object> Parameters { get; }
        public string UserID { get; }
    }
}
