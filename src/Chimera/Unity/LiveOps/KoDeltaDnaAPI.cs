/*
 * Connects the game's analytics and live-ops layer to the DeltaDNA SDK. LoadModule creates and
 * starts one DDNA instance for the main integration and one for each metagame integration. It then
 * registers this component with KoAnalytics and with the notification-token event. Custom events,
 * purchase transactions and engagement requests go from the main instance to every metagame
 * instance whose feature flags allow it, and preprocess events let subscribers edit or veto each
 * copy. Engagement responses become mail letters and text, image and parameter callbacks, or a
 * failure event when nothing consumed them.
 */
using System.Collections;
using System.Collections.Generic;
using DeltaDNA;
using Chimera.Core;
using Chimera.Core.LiveOps;
using Chimera.Core.Store;
using UnityEngine;
using Chimera.Core.Analytics;

namespace Chimera.Unity.LiveOps
{
    /// <summary>
	/// API implementation for Delta DNA collecting analytics events and engagement requests.
	/// </summary>
	/// <remarks>You must supply your own integration information within the inspector.</remarks>
	public class KoDeltaDnaAPI : KoBehaviourSingletonModule<KoDeltaDnaAPI>, IAnalyticDestination, IEventListener
    {
		/// <summary>
		/// Returned by ProviderID so KoAnalytics can tell this destination apart from others.
		/// </summary>
		public const string PROVIDER_ID = "DeltaDNA";

        /// <summary>
        /// Used both as the JSON key holding a text message and as the "kind" value that allows a
        /// mail letter to be created.
        /// </summary>
        public const string JSON_TYPE_MESSAGE = "message";

        /// <summary>
        /// One set of settings per DDNA instance. The development key is used in the editor and in
        /// non-production builds, and the live key otherwise. The three flags gate each kind of
        /// traffic separately for this instance.
        /// </summary>
        [System.Serializable]
        public struct DeltaIntegrationDetails
        {
            public string name;
            public string developmentKey;
            public string liveKey;
            public string collectURL;
            public string engageURL;

            [Header("Features")]
            public bool sendEvents;
            public bool sendTransactions;
            public bool requestEngagements;
        }

        [SerializeField]
        [Header("Integration")]
        private DeltaIntegrationDetails mainIntegration;

        /// <summary>
        /// Kept index-aligned with metaGameAPIs, because LoadModule adds one API per entry in
        /// order. The send loops read flags from this list by the same index.
        /// </summary>
        [SerializeField]
        private List<DeltaIntegrationDetails> metagameIntegrations;

		/// <summary>
		/// Supplies the user ID at SDK start. If it is unset or returns null, UserID falls back to
		/// fallbackUserID and then to the device identifier.
		/// </summary>
		public delegate string GetUserID();

        public GetUserID getUserID;
		/// <summary>
		/// Also set by SetProfileAttribute. It only takes effect if it is in place before
		/// LoadModule calls StartSDK.
		/// </summary>
		public string fallbackUserID;

		private DDNA mainAPI;
        private List<DDNA> metaGameAPIs = new List<DDNA>();

        [SerializeField]
		[Header("Chimera SDK")]
		[Tooltip("When enabled, this IAnalyticDestination will automatically be registered to KoAnalytics")]
		private bool addToAnalyticsManager = true;

		[SerializeField]
		private bool autoShowImageEngagements = true;

        [SerializeField]
        private bool autoCreateMailLetters = true;

		/// <summary>
		/// Exposed to the module loader through loadPriority.
		/// </summary>
		public int priority = 10;

        [SerializeField]
        [Header("Notifications")]
        private bool autoCollectNotificationToken = true;

        [SerializeField]
        private bool autoCreateNotificationDelegates = true;

        #region Event Delegates
        public delegate void EngagementFailedOrEmpty();
        public event EngagementFailedOrEmpty onEngagementFailedOrEmpty;

        public delegate void ReceivedTextMessageEngagement(string header, string message);
        public event ReceivedTextMessageEngagement onTextEngagement;

        public delegate void ReceivedImageMessageEngagement(ImageMessage imageMessage);
        public event ReceivedImageMessageEngagement onImageEngagement;

        public delegate void ReceivedParameterEngagement(Dictionary<string, object> parameters);
        public event ReceivedParameterEngagement onParameterEngagement;

        public delegate void InvokedEngagementCustomAction(string actionValue);
        public event InvokedEngagementCustomAction onCustomEngagementAction;

        /// <summary>
        /// These preprocess delegates return whether the item should be sent. With several
        /// subscribers, C# multicast invocation yields only the last subscriber's result. The
        /// metaGame argument is null for the main integration and the integration name for a
        /// metagame.
        /// </summary>
        public delegate bool PreprocessCustomEvent(string metaGame, string eventID, Dictionary<string, object> eventData);
        public event PreprocessCustomEvent preprocessCustomEvent;

        public delegate bool PreprocessTransaction(string metaGame, Transaction transaction);
        public event PreprocessTransaction preprocessTransaction;

        public delegate bool PreprocessEvent(string metaGame, string eventID, IGameEvent gameEvent);
        public event PreprocessEvent preprocessAllEvents;
        #endregion Event Delegates

        /// <summary>
        /// True only after LoadModule has created the main instance and the SDK reports it started.
        /// Metagame instances are not checked here.
        /// </summary>
        public bool isReady
		{
			get { return this.mainAPI != null && this.mainAPI.HasStarted; }
		}

		public string ProviderID
		{
			get { return PROVIDER_ID; }
		}

		/// <summary>
		/// Resolved each time it is read. LoadModule passes the value current at startup to every
		/// StartSDK call.
		/// </summary>
		public string UserID
        {
            get
            {
                if (getUserID != null)
                    return getUserID() ?? fallbackUserID ?? SystemInfo.deviceUniqueIdentifier;

                return fallbackUserID ?? SystemInfo.deviceUniqueIdentifier;
            }
        }

		/// <summary>
		/// Builds a cross-promotion only when both "crossPromotionGUID" and "crossPromotionTarget"
		/// are present; otherwise it returns null. The GUID goes through Convert.ToUInt32, so a
		/// numeric type or a numeric string both work. The target must already be a string for the
		/// cast.
		/// </summary>
		public static KoCrossPromotion? ExtractCrossPromotion(Dictionary<string, object> parameters)
		{
			KoCrossPromotion? result = null;

			object targetValue;
			object guidValue;

			if (parameters != null && parameters.TryGetValue("crossPromotionGUID", out guidValue) && parameters.TryGetValue("crossPromotionTarget", out targetValue))
            {
                result = new KoCrossPromotion()
                {
                    target = (string)targetValue,
                    guid = System.Convert.ToUInt32(guidValue),
                    expiration = null,
                    rewards = new List<KoReward>()
                };

                object vcaCategory;
                object vcaItem;
                object vcaValue;

                // A reward is added only when all three reward keys exist. A partial set leaves
                // the promotion with an empty reward list.
                if (parameters.TryGetValue("crossPromotionRewardCategory", out vcaCategory) && parameters.TryGetValue("crossPromotionRewardItem", out vcaItem) && parameters.TryGetValue("crossPromotionRewardValue", out vcaValue))
                {                    
                    // Nullable.Value returns a copy of the struct, but the copy shares the same
                    // List reference, so this Add does reach the stored result.
                    result.Value.rewards.Add(new KoReward()
                    {
                        Category = (string)vcaCategory,
                        Item = (string)vcaItem,
                        Value = (string)vcaValue
                    });
                }
			}

			return result;
		}

        public override int loadPriority
        {
            get { return priority; }
        }

        /// <summary>
        /// The order matters here. The main instance must be started before the loop, because each
        /// metagame StartSDK passes mainAPI.newPlayer. Registration with KoAnalytics happens only
        /// after all instances exist. The module reports success without waiting on any network
        /// result.
        /// </summary>
        public override IEnumerator LoadModule(LoadModuleContext context)
		{
            mainAPI = DDNA.CreateNew(mainIntegration.name);
            mainAPI.transform.SetParent(this.transform, false);
            mainAPI.gameID = mainIntegration.name;
            mainAPI.ClientVersion = ChimeraConstants.gameVersion.ToString();

            // A null metaGame marks events from the main instance when preprocessAllEvents is
            // raised.
            mainAPI.OnPreprocessEvent += CreateDDNAEventDelegate(null);

            mainAPI.StartSDK((Application.isEditor || !ChimeraConstants.isProductionBuild) ? mainIntegration.developmentKey : mainIntegration.liveKey,
                mainIntegration.collectURL, mainIntegration.engageURL, UserID);

            // Attached right after the main instance starts, so the notification components can be
            // bound to it.
            if (autoCreateNotificationDelegates)
            {
                AttachNotificationDelegates();
            }

            for (int i = 0; i < metagameIntegrations.Count; i++)
            {
                var integration = metagameIntegrations[i];

                var metaAPI = DDNA.CreateNew(integration.name);
                metaAPI.transform.SetParent(this.transform, false);
                metaAPI.gameID = mainIntegration.name;//The game ID seems to tie back to the main API. Multiple metagames aren't supported in Chimera yet so these would be combined if given different IDs
                metaGameAPIs.Add(metaAPI);
                metaAPI.ClientVersion = ChimeraConstants.gameVersion.ToString();
                metaAPI.OnPreprocessEvent += CreateDDNAEventDelegate(integration.name);

                metaAPI.StartSDK((Application.isEditor || !ChimeraConstants.isProductionBuild) ? integration.developmentKey : integration.liveKey,
                    integration.collectURL, integration.engageURL, UserID, mainAPI.newPlayer);
            }

			if (addToAnalyticsManager)
			{
				KoAnalytics.RegisterDestination(this);
			}

            // Token changes arrive through KoEvents and are forwarded only if
            // autoCollectNotificationToken is set.
            KoEvents.RegisterEventListener("notificationTokenChanged", this, OnNotificationTokenChanged);

			context.isSuccessful = true;
            yield break;
		}

        #region Analytics
        /// <summary>
        /// Returns Queued whenever the main instance has started, even if every flag blocks
        /// sending. It returns NotReady otherwise, and in that case metagame instances are not
        /// tried either.
        /// </summary>
        public AnalyticResult LogCustomEvent(string eventName, Dictionary<string, object> eventData)
		{
			
			if (this.mainAPI != null && this.mainAPI.HasStarted)
			{
                if (mainIntegration.sendEvents)
                {
                    bool sendEvent = true;
                    // Each destination gets its own copy of eventData, so a preprocess subscriber
                    // that edits the data for one integration does not change what the others
                    // receive.
                    Dictionary<string, object> data = new Dictionary<string, object>(eventData);

                    if (preprocessCustomEvent != null)
                    {
                        sendEvent = preprocessCustomEvent(null, eventName, data);
                    }

                    if (sendEvent)
                    {
                        mainAPI.RecordEvent(eventName, data);
                    }
                }

                // Metagame instances are checked one by one, so a metagame instance that has not
                // started is skipped while the others still send.
                for (int i = 0; i < metaGameAPIs.Count; i++)
                {
                    if (metagameIntegrations[i].sendEvents && metaGameAPIs[i].HasStarted)
                    {
                        bool sendEvent = true;
                        Dictionary<string, object> data = new Dictionary<string, object>(eventData);

                        if (preprocessCustomEvent != null)
                        {
                            sendEvent = preprocessCustomEvent(metagameIntegrations[i].name, eventName, data);
                        }

                        if (sendEvent)
                        {
                            metaGameAPIs[i].RecordEvent(eventName, data);
                        }
                    }
                }

                return AnalyticResult.Queued;
            }
            else
            {
                return AnalyticResult.NotReady;
            }
		}

        /// <summary>
        /// Only Purchase events are recorded. Other kinds still return Queued without sending
        /// anything.
        /// </summary>
        public AnalyticResult LogRevenueTransaction(KoRevenueEvent purchaseEvent)
		{
            if (mainAPI != null && mainAPI.HasStarted)
            {
                if (purchaseEvent.kind == KoRevenueEvent.Kind.Purchase)
                {
                    // The transaction name and product ID both use the unmodified product master
                    // ID. Nothing is received, and the localized price is converted into the SDK's
                    // real-currency amount.
                    var defaultTransaction = new Transaction(purchaseEvent.unmodifiedProductMasterID, "PURCHASE", new Product(), new Product().SetRealCurrency(purchaseEvent.metaISOCurrencyCode, Product.ConvertCurrency(purchaseEvent.metaISOCurrencyCode, purchaseEvent.metaLocalizedPrice)));

                    // Receipt data is attached only on iOS and Android, and only when the payload
                    // is non-empty. On other platforms no server or receipt is set.
                    switch (Application.platform)
                    {
                        case RuntimePlatform.IPhonePlayer:
                            defaultTransaction.SetServer("APPLE");
                            if (!string.IsNullOrEmpty(purchaseEvent.receiptPayload))
                            {
                                defaultTransaction.SetReceipt(purchaseEvent.receiptPayload);
                            }
                            break;

                        case RuntimePlatform.Android:
                            defaultTransaction.SetServer("GOOGLE");
                            if (!string.IsNullOrEmpty(purchaseEvent.androidReceiptJson))
                            {
                                defaultTransaction.SetReceipt(purchaseEvent.androidReceiptJson);
                            }
                            if (!string.IsNullOrEmpty(purchaseEvent.androidReceiptSignature))
                            {
                                defaultTransaction.SetReceiptSignature(purchaseEvent.androidReceiptSignature);
                            }
                            break;
                    }

                    defaultTransaction.SetTransactionId(purchaseEvent.transactionID);
                    defaultTransaction.SetProductId(purchaseEvent.unmodifiedProductMasterID);

                    if (mainIntegration.sendTransactions)
                    {
                        bool sendEvent = true;
                        // Cloned per destination so that a prepressTransaction subscriber can
                        // change one copy without affecting defaultTransaction or the other
                        // destinations.
                        Transaction transaction = defaultTransaction.Clone();

                        if (preprocessTransaction != null)
                        {
                            sendEvent = preprocessTransaction(null, transaction);
                        }

                        if (sendEvent)
                        {
                            mainAPI.RecordEvent(transaction);
                        }
                    }

                    for (int i = 0; i < metaGameAPIs.Count; i++)
                    {
                        if (metagameIntegrations[i].sendTransactions && metaGameAPIs[i].HasStarted)
                        {
                            bool sendEvent = true;
                            Transaction transaction = defaultTransaction.Clone();

                            if (preprocessTransaction != null)
                            {
                                sendEvent = preprocessTransaction(metagameIntegrations[i].name, transaction);
                            }

                            if (sendEvent)
                            {
                                metaGameAPIs[i].RecordEvent(transaction);
                            }
                        }
                    }
                }

                return AnalyticResult.Queued;
			}
			else
			{
				return AnalyticResult.NotReady;
			}
		}

		public AnalyticResult SetCustomProfileAttribute(string attribute, object value)
		{
			return AnalyticResult.Unsupported;
		}

		/// <summary>
		/// Only UserID is handled; every other attribute returns Unsupported. The fallback ID is
		/// always stored. If the SDK has already started, the result becomes Unsupported with a
		/// warning, because the ID was passed to StartSDK earlier.
		/// </summary>
		public AnalyticResult SetProfileAttribute(UserAttributes attribute, object value)
		{
			AnalyticResult result = AnalyticResult.Unsupported;

			switch (attribute)
			{
				case UserAttributes.UserID:
					this.fallbackUserID = System.Convert.ToString(value);
					result = AnalyticResult.Queued;

					if (this.isReady)
					{
						result = AnalyticResult.Unsupported;

						KoLogger.LogWarningFormat("Analytics",
							"The user ID has been provided to KoDeltaDnaAPI after it has been initialized. DeltaDNA does not allow changing the user ID");
					}
					break;
			}

			return result;
        }
        #endregion

        #region Notification
        /// <summary>
        /// Creates the iOS and Android notification components as children of the main instance
        /// only when none already exist, so calling this again does not add duplicates. It does
        /// nothing before LoadModule has created mainAPI.
        /// </summary>
        public void AttachNotificationDelegates()
        {
            if (mainAPI)
            {
                var ios = mainAPI.GetComponentInChildren<IosNotifications>();
                var ai = mainAPI.GetComponentInChildren<AndroidNotifications>();

                if (ios == null)
                {
                    var go = new GameObject();
                    ios = go.AddComponent<IosNotifications>();
                    ios.instance = mainAPI;

                    go.transform.SetParent(mainAPI.transform, false);
                }

                if (ai == null)
                {
                    var go = new GameObject();
                    ai = go.AddComponent<AndroidNotifications>();
                    ai.instance = mainAPI;

                    go.transform.SetParent(mainAPI.transform, false);
                }
            }
        }

        /// <summary>
        /// The token is ignored until the main instance has started. Only the main instance
        /// receives it, not the metagame instances.
        /// </summary>
        public void SetNotificationToken(string token)
        {
            if (mainAPI != null && mainAPI.HasStarted)
            {
                mainAPI.AndroidRegistrationID = token;
            }
        }
        #endregion

        #region Engagements
        /// <summary>
        /// The gameID parameter is added before the ready check, so the engagement object is
        /// changed even when the request fails. When the SDK is not ready, the failure event fires
        /// and an error is logged.
        /// </summary>
        public void RequestEngagement(Engagement engagement)
		{
            engagement.AddParam("gameID", mainIntegration.name);

            if (this.mainAPI != null && this.mainAPI.HasStarted)
            {
                if (mainIntegration.requestEngagements)
                {
                    // Only the main instance's response can raise onEngagementFailedOrEmpty for an
                    // empty or unconsumed result. Metagame responses pass false, but exceptions
                    // from any instance still raise it.
                    mainAPI.RequestEngagement(engagement, ProcessEngangementResponse(true), ProcessEnagementException);
                }

                for (int i = 0; i < metaGameAPIs.Count; i++)
                {
                    if (metagameIntegrations[i].requestEngagements && metaGameAPIs[i].HasStarted)
                    {
                        metaGameAPIs[i].RequestEngagement(engagement, ProcessEngangementResponse(false), ProcessEnagementException);
                    }
                }
            }
            else
			{
				if (onEngagementFailedOrEmpty != null)
				{
					onEngagementFailedOrEmpty();
				}
				KoLogger.LogErrorFormat("Analytics", "Failed to request engagement \"{0}\" because KoDeltaDnaAPI hasn't been initialized", engagement.DecisionPoint);
			}
		}

		/// <summary>
		/// Each delivered response goes through several independent branches: text message, image
		/// message and parameters. Any branch that hands the response to a consumer clears the
		/// flag. If the flag is still true at the end, nothing consumed the response, and the
		/// failure event fires when sendFailureEvents is true.
		/// </summary>
		private System.Action<Engagement> ProcessEngangementResponse(bool sendFailureEvents)
		{
			return delegate (Engagement response)
			{
                // Optionally verify contents of response, e.g. using response.JsonResponse
                if (response.JSON.Count > 0)
				{
					bool handled = true;

					object heading;
					object message;
					object parameters;

                    // Created for every response, before checking whether anyone subscribes to
                    // image engagements.
                    ImageMessage imageMessage = ImageMessage.Create(response);

					if (response.JSON.TryGetValue("heading", out heading) && response.JSON.TryGetValue(JSON_TYPE_MESSAGE, out message))
					{
						handled = false;
                        string messageString = message.ToString();
                        string type;
                        ExtractJsonAndType(ref messageString, out type);

                        if (autoCreateMailLetters && KoMailMan.Exists)
                        {
                            //Done to shortcut things like Inbox and Notification Center
                            if (string.IsNullOrEmpty(type) || type == JSON_TYPE_MESSAGE)
                            {
                                try
                                {
                                    // The message body must be a JSON object. A parse or letter
                                    // error is logged and does not stop the other handlers.
                                    Dictionary<string, object> data = KoTextTools.jsonSerializer.Deserialize<Dictionary<string, object>>(messageString);
                                    BasicMailLetter letter = new BasicMailLetter();
                                    letter.title = heading.ToString();
                                    KoMailMan.ApplyMailOptionsToLetter(letter, data);
                                    KoMailMan.Get.AddPersistentLetter(letter);
                                }
                                catch (System.Exception e)
                                {
                                    KoLogger.LogException(new System.Exception("Exception occured while trying to create DeltaDNA text mail letter", e));
                                }
                            }
                        }

                        if (onTextEngagement != null)
                        {
                            onTextEngagement((string)heading, (string)message);
                        }
					}

                    // Image handling needs both a subscriber and a response that
                    // ImageMessage.Create could turn into a message.
                    if (onImageEngagement != null && imageMessage != null)
					{
						handled = false;

                        // Each action the player takes on the image message is forwarded to
                        // onCustomEngagementAction with its action value.
                        imageMessage.OnAction += delegate(DeltaDNA.ImageMessage.EventArgs actionArgs)
                        {
                            if (onCustomEngagementAction != null)
                                onCustomEngagementAction(actionArgs.ActionValue);
                        };


                        onImageEngagement(imageMessage);

						if (autoShowImageEngagements)
						{
							StartCoroutine(ShowImageEngagementWhenReady(imageMessage));
						}
					}

					if (onParameterEngagement != null && response.JSON.TryGetValue("parameters", out parameters))
                    {
						var parametersCast = parameters as Dictionary<string, object>;

						// An empty or non-dictionary "parameters" value does not count as
						// consumed, so it can still lead to the failure event.
						if (parametersCast != null && parametersCast.Count > 0)
                        {
                            handled = false;

							onParameterEngagement(parametersCast);
						}
					}

					if (sendFailureEvents)
                    {
						if (onEngagementFailedOrEmpty != null && handled)
						{
							onEngagementFailedOrEmpty();
                        }
					}
				}
				else if (sendFailureEvents && onEngagementFailedOrEmpty != null)
				{
					onEngagementFailedOrEmpty();
				}

			};
		}

		private void ProcessEnagementException(System.Exception exception)
		{
			if (onEngagementFailedOrEmpty != null)
			{
				onEngagementFailedOrEmpty();
			}
		}

		/// <summary>
		/// Does nothing if the message is already showing. Otherwise it fetches the image
		/// resources, checks IsReady once per frame, and shows the message when the resources are
		/// ready.
		/// </summary>
		private IEnumerator ShowImageEngagementWhenReady(ImageMessage imageMessage)
		{
			if (imageMessage != null && !imageMessage.IsShowing())
			{
				// Download image and mark for display
				imageMessage.FetchResources();

				// Wait for resources to be fetched
				yield return new WaitUntil(imageMessage.IsReady);

				// Display
				imageMessage.Show();
			}
        }
        #endregion

        /// <summary>
        /// Gives each DDNA instance its own closure that carries its metagame name (null for main).
        /// The boolean the SDK's OnPreprocessEvent hook gets back is true unless a
        /// preprocessAllEvents subscriber returns false.
        /// </summary>
        private DDNA.PreprocessEvent CreateDDNAEventDelegate(string metaGame)
        {
            return delegate (IGameEvent gameEvent)
            {
                bool sendEvent = true;

                if (preprocessAllEvents != null)
                {
                    sendEvent = preprocessAllEvents(metaGame, gameEvent.Name, gameEvent);
                }

                return sendEvent;
            };
        }

        private void OnNotificationTokenChanged(EventParamsInfo epi)
        {
            if (autoCollectNotificationToken)
            {
                // A missing "token" parameter defaults to null and is passed on as-is.
                SetNotificationToken(epi.GetParameter("token", (string)null));
            }
        }

        public static void ExtractJsonAndType(ref string json, out string type)
        {
            type = null;
            if (json.StartsWith("/*", System.StringComparison.InvariantCultureIgnoreCase))
            {
                int length = json.IndexOf("*/", System.StringComparison.InvariantCultureIgnoreCase);
                string typeString = json.Substring(0, length + 2);
                json = json.Remove(0, length + 2);

                //Remove whitespace
                typeString = typeString.Replace("/", null);
                typeString = typeString.Replace("*", null);
                typeString = typeString.Replace(" ", null);
                typeString = typeString.Replace("\t", null);

                //Split into type equals arguments
                string[] typeEqualsArgs = typeString.Split('=');

                // Exactly one equals sign is required. Either "kind" or "kind=a=b" leaves type
                // null.
                if (typeEqualsArgs.Length == 2)
                {
                    if (typeEqualsArgs[0].Equals("kind", System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        type = typeEqualsArgs[1];
                    }
                }
            }
        }
    }

    internal static class DeltaDNAExtensions
    {
        /// <summary>
        /// Rebuilds the transaction from its own dictionary form: the name, type and both product
        /// dictionaries go to the constructor. Then every entry under "eventParams" is copied
        /// across with AddParam, including those four.
        /// </summary>
        public static DeltaDNA.Transaction Clone(this DeltaDNA.Transaction original)
        {
            //Due to the deep dictionary access, I was writing some really messy code, so I decided to just hard code it

            var parameters = original.AsDictionary()["eventParams"] as Dictionary<string, object>;

            DeltaDNA.Transaction clone = new DeltaDNA.Transaction(parameters["transactionName"] as string,
                                                                  parameters["transactionType"] as string,
                                                                  new DeltaDNA.Product(  parameters["productsReceived"] as Dictionary<string, object>),
                                                                  new DeltaDNA.Product(parameters["productsSpent"] as Dictionary<string, object>));

            foreach (var pair in parameters)
            {
                clone.AddParam(pair.Key, pair.Value);
            }

            return clone;
        }
    }
}

namespace Chimera.Newtonsoft.Json
{
	/// <summary>
	/// Lets a JSON serializer write and read HashedString values, and their subclasses, as plain
	/// JSON strings.
	/// </summary>
	public class HashedStringConverter : JsonConverter
	{
		public override bool CanConvert(System.Type objectType)
		{
			return typeof(Core.HashedString).IsAssignableFrom(objectType);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// Writes the AsString text inside double quotes as a raw value, so the writer applies
			// no escaping of its own.
			writer.WriteRawValue(string.Format("\"{0}\"", (value as Core.HashedString).AsString));
		}

		public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
            // A null token or a JSON null becomes a null string, which is then passed through
            // HashedString's implicit conversion.
            return (Core.HashedString)((reader != null && reader.Value != null) ? reader.Value.ToString() : null);
		}
    }
}
