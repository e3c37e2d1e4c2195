/*
 * Keeps the player's in-game mail: letters arrive through AddPersistentLetter or
 * AddNonPersistentLetter, are read through the sorted views and the unread count, and leave
 * through RemoveLetter or expiry. Persistent letters and the sets of read and ignored GUIDs go
 * through KoSaveSystem in Save and Load, while non-persistent letters live only in memory. A
 * letter whose GUID is ignored is never added again, and a new letter with an existing GUID
 * replaces the old one. Each change is announced through KoEvents, letters needing extra data are
 * loaded one at a time by a Heartbeat coroutine, and ApplyMailOptionsToLetter turns an options
 * dictionary into letter fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Chimera.Core;
using Chimera.Core.Inventory;
using Chimera.Core.Localization;
using Chimera.Core.Serialization;
using Chimera.Unity.Serialization;
using Version = Chimera.Core.Version;

namespace Chimera.Unity.LiveOps
{
    [ImportPermissions(ImportFlags.KoSaveSystem_Load | ImportFlags.KoSaveSystem_Save, typeof(KoSaveSystem))]
    public class KoMailMan : KoBehaviourSingletonModule<KoMailMan>, ISavableSystem
    {
        /// <summary>
        /// Mail whose minimumMailFormatVersion is above this, such as 1.2.0 against 1.1.0, is
        /// hidden by ApplyMailOptionsToLetter before any other option is read.
        /// </summary>
        public static readonly Version highestSupportedMailFormat = new Version("1.1.0");
        
        /// <summary>
        /// Returns a read-only wrapper, so callers can't change the static key list.
        /// </summary>
        public static IList<string> supportedMailOptionKeys { get { return SUPPORTED_MAIL_OPTION_KEYS.AsReadOnly(); } }
        private static readonly List<string> SUPPORTED_MAIL_OPTION_KEYS = new List<string>()
        {
            MAIL_OPTION_KEY_TITLE,
            MAIL_OPTION_KEY_TITLE_LOCALIZATION_KEY,
            MAIL_OPTION_KEY_BODY,
            MAIL_OPTION_KEY_BODY_LOCALIZATION_KEY,
            MAIL_OPTION_KEY_MINIMUM_VERSION,
            MAIL_OPTION_KEY_MAXIMUM_VERSION,
            MAIL_OPTION_KEY_EXPIRATION,
            MAIL_OPTION_KEY_HEADER_IMAGE_URL,
            MAIL_OPTION_KEY_FOOTER_IMAGE_URL,
            MAIL_OPTION_KEY_REWARDS,
            MAIL_OPTION_KEY_PLATFORMS,
            MAIL_OPTION_KEY_DELETABLE,
            MAIL_OPTION_KEY_URL,
            MAIL_OPTION_KEY_MINIMUM_FORMAT_VERSION,
            MAIL_OPTION_KEY_TITLE_LOCALIZATION,
            MAIL_OPTION_KEY_BODY_LOCALIZATION,
        };

        public const string MAIL_OPTION_KEY_TITLE = "title";
        public const string MAIL_OPTION_KEY_TITLE_LOCALIZATION_KEY = "titleLocalizationKey";
        public const string MAIL_OPTION_KEY_BODY = "body";
        public const string MAIL_OPTION_KEY_BODY_LOCALIZATION_KEY = "bodyLocalizationKey";
        public const string MAIL_OPTION_KEY_MINIMUM_VERSION = "minimumVersion";
        public const string MAIL_OPTION_KEY_MAXIMUM_VERSION = "maximumVersion";
        public const string MAIL_OPTION_KEY_EXPIRATION = "expiration";
        public const string MAIL_OPTION_KEY_HEADER_IMAGE_URL = "headerImageURL";
        public const string MAIL_OPTION_KEY_FOOTER_IMAGE_URL = "footerImageURL";
        public const string MAIL_OPTION_KEY_REWARDS = "rewards";
        public const string MAIL_OPTION_KEY_PLATFORMS = "platforms";
        public const string MAIL_OPTION_KEY_DELETABLE = "deletable";
        public const string MAIL_OPTION_KEY_URL = "customActionURL";
        public const string MAIL_OPTION_KEY_MINIMUM_FORMAT_VERSION = "minimumMailFormatVersion";
        public const string MAIL_OPTION_KEY_TITLE_LOCALIZATION = "titleLocalization";
        public const string MAIL_OPTION_KEY_BODY_LOCALIZATION = "bodyLocalization";
        public const string MAIL_OPTION_KEY_LINKS = "links";

        private const string LOC_KEY_OPEN_URL = "letter_open_url_action_label";
        
        /// <summary>
        /// Every event below carries the letter under PARAM_LETTER, except EVENT_MAIL_REPLACED,
        /// which carries PARAM_ORIGINAL_LETTER and PARAM_NEW_LETTER.
        /// </summary>
        public const string EVENT_MAIL_ADDED = "KoMailMan:mailAdded";
        public const string EVENT_MAIL_REMOVED = "KoMailMan:mailRemoved";
        public const string EVENT_MAIL_READ = "KoMailMan:mailMarkedRead";
        public const string EVENT_MAIL_REPLACED = "KoMailMan:mailMarkedReplaced";

        public const string PARAM_LETTER = "letter";
        public const string PARAM_ORIGINAL_LETTER = "originalLetter";
        public const string PARAM_NEW_LETTER = "newLetter";

        /// <summary>
        /// Public so it can be set per instance; loadPriority returns it.
        /// </summary>
        public int m_loadPriority = -100;
        /// <summary>
        /// While false, the heartbeat keeps running but leaves queued letters untouched, so the
        /// queue grows until this is turned on.
        /// </summary>
        public bool loadExtraData = false;
        /// <summary>
        /// True while a Heartbeat coroutine is alive; EnqueueLetterWithExtraData reads it so it
        /// does not start a second one.
        /// </summary>
        private bool isHeartbeatRunning = false;


        public override int loadPriority
        {
            get { return m_loadPriority; }
        }

        /// <summary>
        /// Starts the heartbeat, then, if a save system exists, registers this module for future
        /// saves and pulls its state from that system's most recent load; without one, mail starts
        /// empty. The load always reports success.
        /// </summary>
        public override IEnumerator LoadModule(LoadModuleContext context)
        {
            StartCoroutine(Heartbeat());
            if (KoSaveSystem.exists)
            {
                KoSaveSystem.instance.RegisterSystem(this);
                ((ISavableSystem)this).Load(KoSaveSystem.instance.lastLoadingContext);
            }
            context.isSuccessful = true;
            yield break;
        }

        public const string SAVE_KEY_PERSISTENT_LETTERS = "KoMailMan:persistentLetters";
        public const string SAVE_KEY_IGNORED_LETTER_GUIDS = "KoMailMan:ignoredLetterGuids";
        public const string SAVE_KEY_READ_LETTER_GUIDS = "KoMailMan:readLetterGuids";

        void ISavableSystem.Save(KoSavingContext context)
        {
            // BasicMailLetters only
            context.SaveObject(SAVE_KEY_PERSISTENT_LETTERS, m_persistentLetters);
            // The hash sets are copied into lists for saving, and Load turns them back into sets.
            context.SaveObject(SAVE_KEY_IGNORED_LETTER_GUIDS, new List<Guid>(m_ignoredLetterGuids));
            context.SaveObject(SAVE_KEY_READ_LETTER_GUIDS, new List<Guid>(m_readLetterGuids));
        }

        void ISavableSystem.Load(KoLoadingContext context)
        {
            // Each key falls back to an empty collection when absent, and the loaded values
            // replace the persistent list and both GUID sets, so persistent letters added before
            // Load are dropped.
            m_persistentLetters = context.LoadObject(SAVE_KEY_PERSISTENT_LETTERS, new List<BasicMailLetter>());
            m_ignoredLetterGuids = new HashSet<Guid>(context.LoadObject(SAVE_KEY_IGNORED_LETTER_GUIDS, new List<Guid>()));
            m_readLetterGuids = new HashSet<Guid>(context.LoadObject(SAVE_KEY_READ_LETTER_GUIDS, new List<Guid>()));
            
            // Expired letters are purged before the extra-data scan so none of them is queued; the
            // purge also ignores their GUIDs and raises a removal event for each.
            RemoveExpiredLetters();
            foreach (IMailLetter letter in m_persistentLetters)
            {
                if (letter.hasExtraDataToLoad)
                {
                    EnqueueLetterWithExtraData(letter);
                }
            }
        }

        /// <summary>
        /// AddLetterGuidToIgnoreList removes a GUID from the read set and MarkLetterAsRead skips
        /// ignored GUIDs, so these methods never leave a GUID in both sets.
        /// </summary>
        private HashSet<Guid> m_readLetterGuids = new HashSet<Guid>();
        private HashSet<Guid> m_ignoredLetterGuids = new HashSet<Guid>();

        /// <summary>
        /// Only this list is saved; non-persistent letters vanish with the session.
        /// </summary>
        private List<BasicMailLetter> m_persistentLetters = new List<BasicMailLetter>();
        private List<IMailLetter> m_nonPersistentLetters = new List<IMailLetter>();
        /// <summary>
        /// Drained by Heartbeat, one letter per pass.
        /// </summary>
        private Queue<IMailLetter> m_lettersWithExtraData = new Queue<IMailLetter>();

        /// <summary>
        /// Counts letters that are not hidden and whose GUID is in neither the read nor the ignore
        /// set; a hidden letter never counts, even when unread.
        /// </summary>
        public int unreadMailCount
        {
            get
            {
                int count = 0;

                foreach (IMailLetter letter in allSortedMail)
                {
                    if (!letter.isHidden && IsLetterUnread(letter))
                    {
                        ++count;
                    }
                }

                return count;
            }
        }

        /// <summary>
        /// Get all persistent mail (Mail saved & loaded from the cloud)
        /// </summary>
        public IEnumerable<IMailLetter> persistentMail
        {
            // A read-only view, so callers can't alter the saved list directly.
            get { return m_persistentLetters.AsReadOnly().Cast<IMailLetter>(); }
        }

        /// <summary>
        /// Non persistent mail is mail that exists only while the game is running (Not saved to the cloud)
        /// </summary>
        public IEnumerable<IMailLetter> nonPersistentMail
        {
            get { return m_nonPersistentLetters.AsReadOnly(); }
        }

        public IEnumerable<IMailLetter> allSortedMail
        {
            // Newest sentTime first; OrderByDescending is stable, so on equal times persistent
            // letters stay ahead of non-persistent ones. The sort runs again on each enumeration.
            get { return persistentMail.Concat(nonPersistentMail).OrderByDescending((IMailLetter letter) => letter.sentTime); }
        }

        /// <summary>
        /// A letter with an ignored GUID is dropped without an event; an expired one is dropped too
        /// and its GUID ignored so later copies are refused. Otherwise the letter is appended,
        /// queued for extra data when needed, any earlier letter with the same GUID is removed with
        /// a replace event, and only then is the add event raised.
        /// </summary>
        public void AddPersistentLetter(BasicMailLetter letter)
        {
            if (!m_ignoredLetterGuids.Contains(letter.guid))
            {
                if (letter.expirationTime != null && DateTime.Now > letter.expirationTime)
                {
                    // The letter won't interfere with normal "add letter" event flow, unlike MarkLetterAsRead so we can
                    // just save the human a few cycles here and ignore expired letters without adding them to the massive queue at 40k letters/GUIDs
                    AddLetterGuidToIgnoreList(letter.guid);
                    return;
                }

                // Looked up before the append, so the earlier letter with this GUID, if any, is
                // what PrepareToReplaceLetter removes.
                var previouslyReceivedLetter = FindLetterWithGuid(letter.guid);
                m_persistentLetters.Add(letter);

                if (letter.hasExtraDataToLoad)
                {
                    EnqueueLetterWithExtraData(letter);
                }
                
                PrepareToReplaceLetter(previouslyReceivedLetter, letter);

                KoEvents.DispatchEventWithNamedParameters(
                    EVENT_MAIL_ADDED,
                    PARAM_LETTER, letter);
            }
        }

        /// <summary>
        /// Same flow as AddPersistentLetter, but the letter goes to the in-memory list and is never
        /// saved.
        /// </summary>
        public void AddNonPersistentLetter(IMailLetter letter)
        {
            if (!m_ignoredLetterGuids.Contains(letter.guid))
            {
                if (letter.expirationTime != null && DateTime.Now > letter.expirationTime)
                {
                    // The letter won't interfere with normal "add letter" event flow, unlike MarkLetterAsRead so we can
                    // just save the human a few cycles here and ignore expired letters without adding them to the massive queue at 40k letters/GUIDs
                    AddLetterGuidToIgnoreList(letter.guid);
                    return;
                }
                var previouslyReceivedLetter = FindLetterWithGuid(letter.guid);
                m_nonPersistentLetters.Add(letter);
                if (letter.hasExtraDataToLoad)
                {
                    EnqueueLetterWithExtraData(letter);
                }
                PrepareToReplaceLetter(previouslyReceivedLetter, letter);
                
                KoEvents.DispatchEventWithNamedParameters(
                    EVENT_MAIL_ADDED,
                    PARAM_LETTER, letter);
            }
        }

        /// <summary>
        /// Removes this letter instance from both lists; only when something was actually removed
        /// is its GUID ignored, which also clears its read mark, and a removal event raised. A null
        /// or absent letter returns false with no side effects.
        /// </summary>
        public bool RemoveLetter(IMailLetter letter)
        {
            bool removed = false;

            if (letter != null)
            {
                removed |= m_nonPersistentLetters.Remove(letter);

                if (letter is BasicMailLetter)
                {
                    removed |= m_persistentLetters.Remove(letter as BasicMailLetter);
                }
            }

            if (removed)
            {
                AddLetterGuidToIgnoreList(letter.guid);

                KoEvents.DispatchEventWithNamedParameters(
                    EVENT_MAIL_REMOVED,
                    PARAM_LETTER, letter);
            }

            return removed;
        }

        /// <summary>
        /// A match in the non-persistent list overrides one in the persistent list because it is
        /// assigned last; returns null when neither list has the GUID.
        /// </summary>
        public IMailLetter FindLetterWithGuid(Guid guid)
        {
            IMailLetter foundLetter = null;

            foundLetter = (m_persistentLetters.Find(letter => letter.guid == guid) ?? foundLetter);
            foundLetter = (m_nonPersistentLetters.Find(letter => letter.guid == guid) ?? foundLetter);

            return foundLetter;
        }

        /// <summary>
        /// Removes null entries silently and removes letters whose expirationTime is before the
        /// local now, ignoring each one's GUID and raising a removal event. Letters without an
        /// expiration stay.
        /// </summary>
        public void RemoveExpiredLetters()
        {
            DateTime now = DateTime.Now;

            for (int i = 0; i < m_persistentLetters.Count; ++i)
            {
                IMailLetter letter = m_persistentLetters[i];

                // Moves on only for a non-null letter that has not expired.
                if (letter != null && (letter.expirationTime != null && now > letter.expirationTime.Value) == false)
                {
                    continue;
                }

                // The i-- makes the loop revisit the same index, which now holds the next letter:
                // with [A expired, B], A is removed at i=0, i becomes -1 and then 0, and B is
                // checked.
                m_persistentLetters.RemoveAt(i--);

                if (letter != null)
                {
                    AddLetterGuidToIgnoreList(letter.guid);
                    KoEvents.DispatchEventWithNamedParameters(
                        EVENT_MAIL_REMOVED,
                        PARAM_LETTER, letter);
                }
            }

            for (int i = 0; i < m_nonPersistentLetters.Count; ++i)
            {
                IMailLetter letter = m_nonPersistentLetters[i];

                if (letter != null && (letter.expirationTime != null && now > letter.expirationTime.Value) == false)
                {
                    continue;
                }

                m_nonPersistentLetters.RemoveAt(i--);

                if (letter != null)
                {
                    AddLetterGuidToIgnoreList(letter.guid);
                    KoEvents.DispatchEventWithNamedParameters(
                        EVENT_MAIL_REMOVED,
                        PARAM_LETTER, letter);
                }
            }
        }

        /// <summary>
        /// Ignoring a GUID also forgets that it was read, so IsLetterUnread then reports false for
        /// it and both add methods refuse it.
        /// </summary>
        public void AddLetterGuidToIgnoreList(Guid guid)
        {
            m_ignoredLetterGuids.Add(guid);
            m_readLetterGuids.Remove(guid);
        }

        /// <summary>
        /// Raises EVENT_MAIL_READ only on the first call for a GUID that is not ignored; repeat
        /// calls and ignored letters do nothing.
        /// </summary>
        public void MarkLetterAsRead(IMailLetter letter)
        {
            if (m_ignoredLetterGuids.Contains(letter.guid) == false &&
                m_readLetterGuids.Contains(letter.guid) == false)
            {
                m_readLetterGuids.Add(letter.guid);

                KoEvents.DispatchEventWithNamedParameters(
                    EVENT_MAIL_READ,
                    PARAM_LETTER, letter);
            }
        }

        /// <summary>
        /// An ignored letter counts as neither unread nor read.
        /// </summary>
        public bool IsLetterUnread(IMailLetter letter)
        {
            return (m_ignoredLetterGuids.Contains(letter.guid) == false
                 && m_readLetterGuids.Contains(letter.guid) == false);
        }

        /// <summary>
        /// Does nothing when either letter is null or both are the same instance; otherwise the
        /// original leaves whichever list held it, and the replace event fires before the caller's
        /// add event.
        /// </summary>
        private void PrepareToReplaceLetter(IMailLetter originalLetter, IMailLetter newLetter)
        {
            if (originalLetter != null && newLetter != null && originalLetter != newLetter)
            {
                m_nonPersistentLetters.Remove(originalLetter);

                if (originalLetter is BasicMailLetter)
                {
                    m_persistentLetters.Remove(originalLetter as BasicMailLetter);
                }

                KoEvents.DispatchEventWithNamedParameters(
                    EVENT_MAIL_REPLACED,
                    PARAM_ORIGINAL_LETTER, originalLetter,
                    PARAM_NEW_LETTER, newLetter);
            }
        }

        /// <summary>
        /// A heartbeat is started only when none is marked running, so repeated enqueues share one
        /// coroutine.
        /// </summary>
        private void EnqueueLetterWithExtraData(IMailLetter letter)
        {
            m_lettersWithExtraData.Enqueue(letter);

            if (isHeartbeatRunning == false)
            {
                StartCoroutine(Heartbeat());
            }
        }

        /// <summary>
        /// Loops until stopped: each pass sleeps one second, then, if loadExtraData is on and the
        /// queue is not empty, dequeues one letter and waits for its LoadExtraDataAsync coroutine
        /// to finish before the next pass. With three queued letters, the third starts loading no
        /// sooner than three seconds later.
        /// </summary>
        private IEnumerator Heartbeat()
        {
            try
            {
                isHeartbeatRunning = true;

                const float SLEEP_SECONDS = 1.0f;

                // One WaitForSeconds instance is reused for every pass instead of a new one per
                // loop.
                WaitForSeconds sleepTime = new WaitForSeconds(SLEEP_SECONDS);

                while (true)
                {
                    yield return sleepTime;

                    if (loadExtraData && m_lettersWithExtraData.Count > 0)
                    {
                        yield return StartCoroutine(m_lettersWithExtraData.Dequeue().LoadExtraDataAsync());
                    }
                }
            }
            finally
            {
                // The finally block clears the flag when the coroutine ends, so
                // EnqueueLetterWithExtraData can start a new one.
                isHeartbeatRunning = false;
            }
        }

        private void OnDisable()
        {
            // A deactivated object's coroutines stop without their finally blocks, so the flag is
            // cleared here and the next enqueue starts the heartbeat again.
            isHeartbeatRunning = false;
        }
        

        #region Mail Option Parsing
        /// <summary>
        /// Reads each known key in a fixed order and writes the parsed value onto the letter;
        /// missing keys and null values leave fields unchanged, and a null dictionary changes
        /// nothing. Later keys override earlier ones: titleLocalization beats titleLocalizationKey,
        /// which beats title, the same holds for body, and links replaces a link built from
        /// customActionURL. The visibility options only ever set isHidden, never clear it.
        /// </summary>
        public static void ApplyMailOptionsToLetter(BasicMailLetter mutableLetter, IDictionary options)
        {
            if (options != null)
            {
                if (options.Contains(MAIL_OPTION_KEY_MINIMUM_FORMAT_VERSION))
                {
                    object minMailFormatVersion = options[MAIL_OPTION_KEY_MINIMUM_FORMAT_VERSION];
                    if(minMailFormatVersion != null)
                    {
                        Version v = new Version(minMailFormatVersion.ToString());
                        // Returns before any other option is applied, so a too-new letter keeps
                        // its earlier fields and is only hidden.
                        if(v > highestSupportedMailFormat)
                        {
                            /// If we don't support the format, hiding the mail is the best option
                            mutableLetter.isHidden = true;
                            return;
                        }
                    }
                }

                // May be null; the localization-key options are then skipped and langISO below is
                // null too.
                var localizer = KoTextTools.localizer;

                if (options.Contains(MAIL_OPTION_KEY_TITLE))
                {
                    object title = options[MAIL_OPTION_KEY_TITLE];
                    if(title != null)
                    {
                        mutableLetter.title = title.ToString();
                    }
                }
                if (options.Contains(MAIL_OPTION_KEY_TITLE_LOCALIZATION_KEY) && localizer != null)
                {
                    object titleLocalization = options[MAIL_OPTION_KEY_TITLE_LOCALIZATION_KEY];
                    if(titleLocalization != null)
                    {
                        mutableLetter.title = localizer.Translate(titleLocalization.ToString());
                    }
                }
                if (options.Contains(MAIL_OPTION_KEY_TITLE_LOCALIZATION))
                {
                    object titleLocalization = options[MAIL_OPTION_KEY_TITLE_LOCALIZATION];
                    if(titleLocalization != null)
                    {
                        try
                        {

                            var langISO = localizer?.currentLanguageISO639_1;
                            // The first entry whose languages list is null, empty or holds the
                            // current ISO 639-1 code wins; a French-only entry followed by one
                            // with an empty list gives the second entry to an English player. With
                            // no match the title keeps its earlier value, and a deserialization
                            // failure is logged and also leaves it unchanged.
                            KoLocalizedValue[] locArray = KoTextTools.jsonSerializer.Deserialize<KoLocalizedValue[]>(titleLocalization.ToString());
                            foreach(KoLocalizedValue l in locArray)
                            {

                                if (l.languages == null || l.languages.Count == 0 || l.languages.Contains(langISO))
                                {
                                    mutableLetter.title = l.localization;
                                    break;
                                }
                            }
                        }
                        catch(Exception e)
                        {
                            KoLogger.LogException(new Exception("Unable to deserialize letter localization", e));
                        }
                    }
                }
                if (options.Contains(MAIL_OPTION_KEY_BODY))
                {
                    object body = options[MAIL_OPTION_KEY_BODY];
                    if (body != null)
                    {
                        mutableLetter.body = body.ToString();
                    }
                }
                if (options.Contains(MAIL_OPTION_KEY_BODY_LOCALIZATION_KEY) && localizer != null)
                {
                    object bodyLocalization = options[MAIL_OPTION_KEY_BODY_LOCALIZATION_KEY];
                    if (bodyLocalization != null)
                    {
                        mutableLetter.body = localizer.Translate(bodyLocalization.ToString());
                    }
                }
                if (options.Contains(MAIL_OPTION_KEY_BODY_LOCALIZATION))
                {
                    object bodyLocalization = options[MAIL_OPTION_KEY_BODY_LOCALIZATION];
                    if(bodyLocalization != null)
                    {
                        try
                        {
                            var langISO = localizer?.currentLanguageISO639_1;
                            KoLocalizedValue[] locArray = KoTextTools.jsonSerializer.Deserialize<KoLocalizedValue[]>(bodyLocalization.ToString());
                            foreach(KoLocalizedValue l in locArray)
                            {
                                if(l.languages == null || l.languages.Count == 0 || l.languages.Contains(langISO))
                                {
                                    mutableLetter.body = l.localization;
                                    break;
                                }
                            }
                        }
                        catch(Exception e)
                        {
                            KoLogger.LogException(new Exception("Unable to deserialize letter localization", e));
                        }
                    }
                }

                if (options.Contains(MAIL_OPTION_KEY_EXPIRATION))
                {
                    object expirationTime = options[MAIL_OPTION_KEY_EXPIRATION];

                    // A DateTime is used as is; any other value goes through its string form.
                    if (expirationTime is DateTime)
                    {
                        mutableLetter.expirationTime = (DateTime)expirationTime;
                    }
                    else if (expirationTime != null)
                    {
                        DateTime dt;

                        // A value that cannot be parsed, or a null one, leaves the expiration as
                        // it was.
                        if (DateTime.TryParse(expirationTime.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dt))
                        {
                            mutableLetter.expirationTime = dt;
                        }
                    }
                }

                if (options.Contains(MAIL_OPTION_KEY_HEADER_IMAGE_URL))
                {
                    object headerImageURL = options[MAIL_OPTION_KEY_HEADER_IMAGE_URL];

                    if(headerImageURL != null)
                    {
                        mutableLetter.headerImageURL = headerImageURL.ToString();
                    }
                }

                if (options.Contains(MAIL_OPTION_KEY_FOOTER_IMAGE_URL))
                {
                    object footerImageURL = options[MAIL_OPTION_KEY_FOOTER_IMAGE_URL];

                    if(footerImageURL != null)
                    {
                        mutableLetter.footerImageURL = footerImageURL.ToString();
                    }
                }

                // The letter is hidden when the game version is below minimumVersion, for example
                // game 1.2.0 with minimumVersion 1.3.0.
                if (options.Contains(MAIL_OPTION_KEY_MINIMUM_VERSION))
                {
                    object minimumVersion = options[MAIL_OPTION_KEY_MINIMUM_VERSION];

                    if (minimumVersion is Version)
                    {
                        mutableLetter.isHidden = mutableLetter.isHidden || ChimeraConstants.gameVersion < (Version)minimumVersion;
                    }
                    else if (minimumVersion != null)
                    {
                        Version version = new Version(minimumVersion.ToString());
                        mutableLetter.isHidden = mutableLetter.isHidden || ChimeraConstants.gameVersion < version;
                    }
                }

                // Mirror of the minimum check: a game version above maximumVersion hides the
                // letter.
                if (options.Contains(MAIL_OPTION_KEY_MAXIMUM_VERSION))
                {
                    object maximumVersion = options[MAIL_OPTION_KEY_MAXIMUM_VERSION];

                    if (maximumVersion is Version)
                    {
                        mutableLetter.isHidden = mutableLetter.isHidden || ChimeraConstants.gameVersion > (Version)maximumVersion;
                    }
                    else if (maximumVersion != null)
                    {
                        Version version = new Version(maximumVersion.ToString());
                        mutableLetter.isHidden = mutableLetter.isHidden || ChimeraConstants.gameVersion > version;
                    }
                }

                if (options.Contains(MAIL_OPTION_KEY_REWARDS))
                {
                    object rewards = options[MAIL_OPTION_KEY_REWARDS];

                    if (rewards is IEnumerable<KoReward>)
                    {
                        mutableLetter.rewards = new List<KoReward>(rewards as IEnumerable<KoReward>).AsReadOnly();
                    }
                    else if (rewards != null)
                    {
                        mutableLetter.rewards = KoTextTools.jsonSerializer.Deserialize<List<KoReward>>(rewards.ToString()).AsReadOnly();
                    }

                    // isClaimable is only ever switched on here: it becomes true when the letter
                    // is unclaimed and now has at least one reward, and an existing true is kept.
                    mutableLetter.isClaimable |= (mutableLetter.isClaimed == false && mutableLetter.rewards != null && mutableLetter.rewards.Count > 0);
                }

                if (options.Contains(MAIL_OPTION_KEY_PLATFORMS))
                {
                    object platformsArg = options[MAIL_OPTION_KEY_PLATFORMS];
                    IList<string> platforms = null;

                    if (platformsArg is IList<string>)
                    {
                        platforms = platformsArg as IList<string>;
                    }
                    else if (platformsArg != null)
                    {
                        platforms = KoTextTools.jsonSerializer.Deserialize<List<string>>(platformsArg.ToString());
                    }

                    // A null or empty platform list leaves visibility alone; otherwise the letter
                    // is hidden unless the current platform is listed.
                    if (platforms != null && platforms.Count > 0)
                    {
                        mutableLetter.isHidden = mutableLetter.isHidden || !platforms.Contains(KoProjectSettings.GetCurrentPlatform(true));
                    }
                }

                if (options.Contains(MAIL_OPTION_KEY_DELETABLE))
                {
                    object deletable = options[MAIL_OPTION_KEY_DELETABLE];
                    if (deletable is bool)
                    {
                        mutableLetter.isDeletable = (bool)deletable;
                    }
                    else if (deletable != null)
                    {
                        // TryParse leaves false on failure, so a value such as "yes" makes the
                        // letter non-deletable.
                        bool value = false;

                        bool.TryParse(deletable.ToString(), out value);
                        mutableLetter.isDeletable = value;
                    }
                }

                // Applies only while customActionLabel is empty, and builds a single link open to
                // every platform through the wildcard, with kind "Legacy".
                if (options.Contains(MAIL_OPTION_KEY_URL) && string.IsNullOrEmpty(mutableLetter.customActionLabel))
                {
                    object customActionURL = options[MAIL_OPTION_KEY_URL];
                    if (customActionURL != null )
                    {
                        mutableLetter.links = new List<MailLetterLink>{ new MailLetterLink
                        {
                            url = customActionURL.ToString(),
                            supportedPlatforms = new HashedString[] { MailLetterLink.WILD_CARD_PLATFORM },
                            kind = "Legacy",
                        }};
                    }
                }
                
                if (options.Contains(MAIL_OPTION_KEY_LINKS))
                {
                    object links = options[MAIL_OPTION_KEY_LINKS];
                    // Any links set before, including the one from customActionURL, are replaced
                    // wholesale.
                    if (links is IEnumerable<MailLetterLink>)
                    {
                        mutableLetter.links = new List<MailLetterLink>(links as IEnumerable<MailLetterLink>).AsReadOnly();
                    }
                    else if (links != null)
                    {
                        mutableLetter.links = KoTextTools.jsonSerializer.Deserialize<List<MailLetterLink>>(links.ToString()).AsReadOnly();
                    }
                }
            }
        }
        #endregion //Mail Option Parsing
    }
    
    /// <summary>
    /// A link is usable on a platform when its supportedPlatforms lists that platform or the "*"
    /// wildcard.
    /// </summary>
    public struct MailLetterLink
    {
        public static readonly HashedString WILD_CARD_PLATFORM = "*";

        public string url;
        public string kind;
        public HashedString[] supportedPlatforms;

        /// <summary>
        /// Returns false when supportedPlatforms is null, as it is in a default-constructed link;
        /// otherwise stops at the first match.
        /// </summary>
        public bool IsPlatformSupported(HashedString platform)
        {
            bool supported = false;

            if (supportedPlatforms != null)
            {
                for (int i = 0; i < supportedPlatforms.Length; ++i)
                {
                    HashedString supportedPlatform = supportedPlatforms[i];
                    if (supportedPlatform == platform || supportedPlatform == WILD_CARD_PLATFORM)
                    {
                        supported = true;
                        break;
                    }
                }
            }

            return supported;
        }
    }
}
