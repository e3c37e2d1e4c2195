/*
 * Exercises the Chimera inbox, module loading, save persistence, letter options, rewards and the
 * DeltaDNA analytics path through UnityHost. Each stateful test first calls RunInFreshProgram and
 * returns at once when it answers true, so its body only runs when that call answers false. Inbox
 * tests start through StartMailMan, which registers this class as an IEventListener for the mail
 * and reward events and records each one as a string in _events, so whole event sequences can be
 * asserted in order. Analytics tests start through StartAnalytics, which instantiates the boot
 * prefab, runs one frame and only then sets the profile id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Analytics;
using Analytics.Schemas;
using Chimera.Core;
using Chimera.Core.Analytics;
using Chimera.Core.LiveOps;
using Chimera.Core.Localization;
using Chimera.Core.Store;
using Chimera.Unity;
using Chimera.Unity.LiveOps;
using DeltaDNA;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ChimeraTests : TestWorld, IEventListener
    {
        /// <summary>
        /// One string per event heard, in arrival order: the second ':'-separated part of the event
        /// name, a space, then Describe's text, e.g. "mailAdded Old". Tests clear it by hand after
        /// a restart so later asserts see only new events.
        /// </summary>
        private readonly List<string> _events = new List<string>();

        /// <summary>The inbox as a scene would hold it, loaded by the module loader; its events (and rewards) go to _events.</summary>
        private KoMailMan StartMailMan()
        {
            // Only these five events are recorded; any other event never reaches _events, so the
            // asserts on it ignore them.
            foreach (string name in new[] { KoMailMan.EVENT_MAIL_ADDED, KoMailMan.EVENT_MAIL_REMOVED, KoMailMan.EVENT_MAIL_READ, KoMailMan.EVENT_MAIL_REPLACED, KoRewardManager.EVENT_REWARD_AWARDED })
            {
                // Split(':')[1] keeps only the part after the first ':' in the event name, which
                // is the form the asserts compare against, such as mailAdded or rewardAwarded.
                KoEvents.RegisterEventListener(name, this, e => _events.Add(e.eventName.Split(':')[1] + " " + Describe(e)));
            }
            return new GameObject("Mail").AddComponent<KoMailMan>();
        }

        /// <summary>The inbox started over a save file that holds the given text.</summary>
        private KoMailMan StartMailMan(string save)
        {
            // The save file has to exist before the inbox starts, because the modules read it
            // while they load; CreateDirectory does nothing if the folder is already there.
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "KoSaveSystem.json"), save);
            return StartMailMan();
        }

        /// <summary>
        /// Reward events render as "Item=Value" (coins=50); any other event shows the title of the
        /// letter in PARAM_LETTER, or of PARAM_NEW_LETTER when the first is null.
        /// </summary>
        private static string Describe(EventParamsInfo e)
        {
            var reward = e.GetParameter<KoReward>(KoRewardManager.PARAM_REWARD);
            return reward != null ? reward.Item + "=" + reward.Value : e.GetParameter<BasicMailLetter>(KoMailMan.PARAM_LETTER)?.title ?? e.GetParameter<BasicMailLetter>(KoMailMan.PARAM_NEW_LETTER).title;
        }

        /// <summary>
        /// sentTime lies hoursAgo hours before now. The asserts expect the newest first: Unread (1
        /// hour ago) is listed before Read (2 hours ago).
        /// </summary>
        private static BasicMailLetter Letter(string title, int hoursAgo = 0)
        {
            return new BasicMailLetter { title = title, sentTime = DateTime.Now.AddHours(-hoursAgo) };
        }

        /// <summary>The boot's analytics prefab, started as the Bootloader does once the player is known.</summary>
        private static DDNA StartAnalytics()
        {
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Boot/Analytics"));
            // One frame lets the prefab's components wake before the profile id is set; until the
            // id is set, events come back NotReady, as
            // EventsBeforeTheSdkStartsAreReportedNotReadyAndNotRecorded shows.
            UnityHost.RunFrame();
            AnalyticsManager.SetProfileId("PLAYER1");
            // The DDNA component under the API object is what the tests read RecordedEvents from.
            return KoDeltaDnaAPI.Get.GetComponentInChildren<DDNA>();
        }

        [Fact]
        public void ModulesLoadInPriorityOrderAndEachLoadSucceeds()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // Both starters are needed for all five modules to register; two more frames run
            // before the loaded list is read.
            StartMailMan();
            StartAnalytics();
            UnityHost.RunFrames(2);

            IList<LoadModuleContext> loads = KoModuleLoader.instance.loadedModules;
            // The comparison is by order: the save system first and the DeltaDNA API last. Adding
            // or reordering a module changes this expected list.
            Assert.Equal(new[] { typeof(KoSaveSystem), typeof(KoUnityResourceAssetLoader), typeof(KoMailMan), typeof(KoRewardManager), typeof(KoDeltaDnaAPI) }, loads.Select(c => c.module.GetType()));
            Assert.All(loads, c => Assert.True(c.isDone && c.isSuccessful));

            // Not a desktop module: loaded as a mobile player's loader would.
            var social = new LoadModuleContext(KoSocialManager.GetOrConstruct());
            // Unity's StartCoroutine runs a coroutine at once up to its first yield, so the
            // asserts just below pass without stepping frames only if LoadModule finishes before
            // it yields.
            KoModuleLoader.instance.StartCoroutine(KoSocialManager.instance.LoadModule(social));
            Assert.True(social.isSuccessful);
            Assert.True(KoSocialManager.instance.isLoaded);
        }

        [Fact]
        public void InboxIsSavedAsKeyedJsonAndComesBackAfterARestart()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            KoMailMan mail = StartMailMan();
            // One letter per fate: read, unread with a reward and a link, expiring shortly after
            // the save, removed, and a session-only letter that must not be saved.
            BasicMailLetter read = Letter("Read", 2);
            BasicMailLetter expiring = Letter("Expiring");
            BasicMailLetter removed = Letter("Removed");
            BasicMailLetter unread = Letter("Unread", 1);
            // The reward JSON and the link are options applied before the letter is added, so the
            // round trip through the save file must keep them.
            KoMailMan.ApplyMailOptionsToLetter(unread, new Dictionary<string, object> { { "rewards", "[{\"Category\":\"currency\",\"Item\":\"coins\",\"Value\":\"50\"}]" }, { "customActionURL", "https://example.com" } });
            mail.AddPersistentLetter(read);
            mail.AddPersistentLetter(unread);
            mail.AddPersistentLetter(expiring);
            mail.AddPersistentLetter(removed);
            mail.AddNonPersistentLetter(Letter("Session only"));
            mail.MarkLetterAsRead(read);
            mail.RemoveLetter(removed);
            // Expiry is set after the add and lies 200 ms ahead, so the letter is still live when
            // saved and has expired once the 300 ms sleep ends; the restarted inbox then reports
            // it removed.
            expiring.expirationTime = DateTime.Now.AddMilliseconds(200);
            KoSaveSystem.instance.Save();
            Thread.Sleep(300);

            JObject saved = JObject.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "KoSaveSystem.json")));
            // Exactly three top-level keys, compared in order, so a change to the save order or an
            // extra key breaks this assert.
            Assert.Equal(new[] { KoMailMan.SAVE_KEY_PERSISTENT_LETTERS, KoMailMan.SAVE_KEY_IGNORED_LETTER_GUIDS, KoMailMan.SAVE_KEY_READ_LETTER_GUIDS }, saved.Properties().Select(p => p.Name));

            // Reset drops the running host so the new inbox can only learn from the file;
            // re-adding the removed letter checks that it stays out.
            UnityHost.Reset();
            _events.Clear();
            mail = new GameObject("Mail").AddComponent<KoMailMan>();
            mail.AddPersistentLetter(removed);

            // Only Unread and Read are back: Removed stays out after being re-added, Expiring is
            // dropped with a mailRemoved event, and the session-only letter was never saved.
            Assert.Equal(new[] { "Unread", "Read" }, mail.allSortedMail.Cast<BasicMailLetter>().Select(l => l.title));
            Assert.False(mail.IsLetterUnread(mail.allSortedMail.Last()));
            Assert.Equal(1, mail.unreadMailCount);
            Assert.Equal(new[] { "mailRemoved Expiring" }, _events);
            var loaded = (BasicMailLetter)mail.allSortedMail.First();
            Assert.True(loaded.isClaimable);
            Assert.Equal("coins", loaded.rewards.Single().Item);
            // A link saved without a platforms list still counts as supported on Windows after
            // loading.
            Assert.True(loaded.links.Single().IsPlatformSupported("Windows"));
        }

        [Fact]
        public void AnUnreadableSaveFailsTheSaveSystemsLoadAndTheInboxStartsEmpty()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // The JSON array is never closed, so the text cannot be parsed.
            KoMailMan mail = StartMailMan("{\"KoMailMan:persistentLetters\": [");

            // The bools follow load order, save system before inbox: the save system's load fails
            // while the inbox still loads successfully, with nothing in it.
            Assert.Equal(new[] { false, true }, KoModuleLoader.instance.loadedModules.Where(c => c.module is KoSaveSystem || c.module is KoMailMan).Select(c => c.isSuccessful));
            Assert.Empty(mail.allSortedMail);
        }

        [Fact]
        public void InboxAddsReplacesReadsAndRemovesLetters()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            KoMailMan mail = StartMailMan();
            BasicMailLetter old = Letter("Old", 3);
            BasicMailLetter news = Letter("News", 1);
            mail.AddPersistentLetter(old);
            mail.AddNonPersistentLetter(news);
            // Same guid as the old letter, so adding it replaces the old one instead of adding a
            // second letter.
            var update = new BasicMailLetter { guid = old.guid, title = "Old, updated", sentTime = old.sentTime };
            mail.AddPersistentLetter(update);
            // Both letters count as unread (2): the replacement arrives unread, and the event list
            // below shows mailMarkedReplaced followed by mailAdded for it.
            Assert.Equal(new IMailLetter[] { news, update }, mail.allSortedMail);
            Assert.Equal(2, mail.unreadMailCount);

            mail.MarkLetterAsRead(news);
            // Marking the same letter twice lowers the count once and raises one mailMarkedRead
            // event.
            mail.MarkLetterAsRead(news);
            Assert.Equal(1, mail.unreadMailCount);
            Assert.True(mail.RemoveLetter(news));
            // A second RemoveLetter on the same letter returns false.
            Assert.False(mail.RemoveLetter(news));
            // Re-adding a removed letter, even as non-persistent, leaves the inbox unchanged and
            // raises no event.
            mail.AddNonPersistentLetter(news);

            Assert.Equal(new IMailLetter[] { update }, mail.allSortedMail);
            Assert.Equal(new[] { "mailAdded Old", "mailAdded News", "mailMarkedReplaced Old, updated", "mailAdded Old, updated", "mailMarkedRead News", "mailRemoved News" }, _events);
        }

        [Fact]
        public void LettersPastExpiryOrNeedingANewerFormatOrGameStayOutOfTheInbox()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            KoMailMan mail = StartMailMan();
            BasicMailLetter expired = Letter("Expired");
            expired.expirationTime = DateTime.Now.AddMinutes(-1);
            // An expired letter is refused when added.
            mail.AddPersistentLetter(expired);
            expired.expirationTime = null;
            // The asserts below expect three letters, all hidden, so this second add does not
            // leave the letter visible in the inbox.
            mail.AddPersistentLetter(expired);

            var newerFormat = Letter("Newer format");
            // A required mail format of 1.2 lies above the 1.1 that BuiltOptionsApplyToALetter
            // shows. The letter is hidden, and its other options are not applied: body stays null.
            KoMailMan.ApplyMailOptionsToLetter(newerFormat, new Dictionary<string, object> { { "minimumMailFormatVersion", "1.2" }, { "body", "unread" } });
            var newerGame = Letter("Newer game");
            KoMailMan.ApplyMailOptionsToLetter(newerGame, new Dictionary<string, object> { { "minimumVersion", "1.1" } });
            var mobileOnly = Letter("Mobile only");
            KoMailMan.ApplyMailOptionsToLetter(mobileOnly, new Dictionary<string, object> { { "platforms", "[\"iOS\",\"Android\"]" } });
            mail.AddPersistentLetter(newerFormat);
            mail.AddPersistentLetter(newerGame);
            mail.AddPersistentLetter(mobileOnly);

            Assert.Null(newerFormat.body);
            // A required game version above the build's, or a platform list without this player's
            // platform, also hides a letter.
            Assert.All(mail.allSortedMail, l => Assert.True(l.isHidden));
            Assert.Equal(3, mail.allSortedMail.Count());
            // Hidden letters do not count as unread.
            Assert.Equal(0, mail.unreadMailCount);
        }

        [Fact]
        public void BuiltOptionsApplyToALetter()
        {
            // Every option is set, so the JSON round trip below covers the whole payload.
            var builder = new BasicMailLetterBuilder
            {
                title = "Plain title",
                titleLocalization = new[] { new KoLocalizedValue { languages = new List<string> { "de" }, localization = "Hallo" }, new KoLocalizedValue { localization = "Hello" } },
                body = "Welcome",
                expiration = new DateTime(2100, 1, 2, 3, 4, 5),
                rewards = new[] { new KoReward { Category = "currency", Item = "coins", Value = "50" } },
                supportedDevicePlatforms = new[] { "Windows" },
                isDeletable = true,
                customActionURL = "https://example.com/news",
                minimumApplicationVersion = new Chimera.Core.Version("1.0")
            };
            var letter = new BasicMailLetter();
            // The payload travels as the JSON body of a mail message.
            KoMailMan.ApplyMailOptionsToLetter(letter, KoTextTools.jsonSerializer.Deserialize<Dictionary<string, object>>(KoTextTools.jsonSerializer.Serialize(builder.payload)));

            // With these options the builder asks for mail format 1.1; a letter that needs more is
            // hidden.
            Assert.Equal("1.1", builder.minimumSupportedMailFormat.ToString());
            Assert.False(letter.isHidden);
            // The localized entry with no languages wins here, over the "de" entry and over the
            // plain title.
            Assert.Equal("Hello", letter.title);
            Assert.Equal("Welcome", letter.body);
            Assert.Equal(new DateTime(2100, 1, 2, 3, 4, 5), letter.expirationTime);
            Assert.Equal("coins", letter.rewards.Single().Item);
            Assert.True(letter.isClaimable && letter.isDeletable);
            Assert.Equal("https://example.com/news", letter.links.Single().url);
            Assert.True(letter.links.Single().IsPlatformSupported("Windows"));
        }

        [Fact]
        public void ClaimingLettersAwardsTheirRewardsOnceAndActionsReportTheirResult()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            KoMailMan mail = StartMailMan();
            var gift = Letter("Gift");
            // Claimable only because it carries a reward; this letter is never added to the inbox.
            KoMailMan.ApplyMailOptionsToLetter(gift, new Dictionary<string, object> { { "rewards", "[{\"Category\":\"currency\",\"Item\":\"coins\",\"Value\":\"50\"}]" } });
            // The compensation's guid is what identifies it; adding a second letter made from the
            // same compensation is ignored further down.
            var sorry = new KoCompensation { guid = 7, titleID = "sorry_title", rewards = new List<KoReward> { new KoReward { Item = "gems", Value = "5" } } };
            var compensation = new CompensationLetter(sorry);
            mail.AddPersistentLetter(compensation);
            var results = new List<bool>();

            // Expected results in order: first claim true, repeat claim false, compensation claim
            // true, custom action with no handler false, with a handler that returns true for this
            // letter true, deleting the claimed gift false.
            gift.ClaimLetter(results.Add);
            gift.ClaimLetter(results.Add);
            compensation.ClaimLetter(results.Add);
            var callback = new CallbackMailLetter("Open");
            callback.PerformCustomAction(results.Add);
            callback.onCustomActionInvoked += l => l == callback;
            callback.PerformCustomAction(results.Add);
            gift.DeleteLetter(results.Add);
            // A new letter for an already-claimed compensation raises no mailAdded and leaves the
            // inbox empty.
            mail.AddPersistentLetter(new CompensationLetter(sorry));

            Assert.Equal(new[] { true, false, true, false, true, false }, results);
            Assert.Empty(mail.allSortedMail);
            // Claiming the compensation awards gems=5 and removes its letter; the gift's coins=50
            // is awarded once despite the second claim.
            Assert.Equal(new[] { "mailAdded sorry_title", "rewardAwarded coins=50", "rewardAwarded gems=5", "mailRemoved sorry_title" }, _events);
        }

        [Fact]
        public void ALetterClaimedBeforeTheModulesLoadStillAwardsItsRewards()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // Only the reward event is heard and no modules are started; the claim still reports
            // true and awards coins=50, a reward with no Category.
            KoEvents.RegisterEventListener(KoRewardManager.EVENT_REWARD_AWARDED, this, e => _events.Add(Describe(e)));
            var gift = Letter("Gift");
            KoMailMan.ApplyMailOptionsToLetter(gift, new Dictionary<string, object> { { "rewards", "[{\"Item\":\"coins\",\"Value\":\"50\"}]" } });
            var results = new List<bool>();

            gift.ClaimLetter(results.Add);

            Assert.Equal(new[] { true }, results);
            Assert.Equal(new[] { "coins=50" }, _events);
            Assert.True(gift.isClaimed && !gift.isClaimable);
        }

        [Fact]
        public void ABuiltExpirationReadsTheSameUnderAnotherCultureAndStaysUtc()
        {
            // The culture is saved so the finally block can restore it; CurrentCulture belongs to
            // the thread and would otherwise carry into later tests on it.
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                // 2 January written under en-US (month first) and read under en-GB (day first)
                // would become 1 February if either step depended on the culture.
                var builder = new BasicMailLetterBuilder { expiration = new DateTime(2100, 1, 2, 3, 4, 5, DateTimeKind.Utc) };
                string json = KoTextTools.jsonSerializer.Serialize(builder.payload);
                CultureInfo.CurrentCulture = new CultureInfo("en-GB");
                var letter = new BasicMailLetter();
                KoMailMan.ApplyMailOptionsToLetter(letter, KoTextTools.jsonSerializer.Deserialize<Dictionary<string, object>>(json));
                var direct = new BasicMailLetter();
                KoMailMan.ApplyMailOptionsToLetter(direct, builder.payload);

                // Builder value, JSON path and raw payload must all give the same date. DateTime
                // equality ignores Kind, so Utc is checked on its own.
                foreach (DateTime? expiration in new[] { builder.expiration, letter.expirationTime, direct.expirationTime })
                {
                    Assert.Equal(new DateTime(2100, 1, 2, 3, 4, 5), expiration);
                    Assert.Equal(DateTimeKind.Utc, expiration.Value.Kind);
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ANullLetterInTheSaveIsDroppedAndTheRestLoad()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // The null entry is skipped while the entry after it, which has only a title, loads;
            // the inbox load still counts as successful.
            KoMailMan mail = StartMailMan("{\"KoMailMan:persistentLetters\": [null, {\"title\": \"Kept\"}]}");

            Assert.True(KoModuleLoader.instance.loadedModules.Single(c => c.module is KoMailMan).isSuccessful);
            Assert.Equal(new[] { "Kept" }, mail.allSortedMail.Cast<BasicMailLetter>().Select(l => l.title));
        }

        [Fact]
        public void AnalyticsEventsReachDeltaDnaWithTheirParametersAndTheProfileIdAsUser()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            DDNA ddna = StartAnalytics();
            // numAllies 2 plus numOpponents 3 go out as users_in_match 5, and the enum goes out as
            // its name, time_up.
            AnalyticsManager.RecordEvent(new MatchPlayedEvent(new MatchStats { matchId = "m1", map = "Garden", kills = 3, numAllies = 2, numOpponents = 3, matchEndedReason = MatchStats.MatchEndedReason.time_up }));

            Assert.True(ddna.HasStarted);
            Assert.Equal("live-key", ddna.EnvironmentKey);
            // loggedIn is already recorded when SetProfileId has run in StartAnalytics, so
            // matchPlayed is the second event.
            Assert.Equal(new[] { "loggedIn", "matchPlayed" }, ddna.RecordedEvents.Select(e => e.Name));
            Assert.All(ddna.RecordedEvents, e => Assert.Equal("PLAYER1", e.UserID));
            Dictionary<string, object> match = ddna.RecordedEvents[1].Parameters;
            Assert.Equal("m1", match["match_ID"]);
            Assert.Equal(3, match["kills"]);
            Assert.Equal(5, match["users_in_match"]);
            Assert.Equal("time_up", match["match_end_reason"]);
            Assert.Equal("1", match["clientVersion"]);
        }

        [Fact]
        public void RevenuePurchaseGoesOutAsADeltaDnaTransaction()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            DDNA ddna = StartAnalytics();
            // A price of 4.99 USD goes out as realCurrencyAmount 499: the amount is sent in
            // hundredths of the currency unit.
            var purchase = new KoRevenueEvent { kind = KoRevenueEvent.Kind.Purchase, unmodifiedProductMasterID = "coins_500", metaISOCurrencyCode = "USD", metaLocalizedPrice = 4.99m, transactionID = "T-1" };

            Assert.Equal(AnalyticResult.Queued, KoDeltaDnaAPI.Get.LogRevenueTransaction(purchase));
            // A restore also answers Queued but adds no event, so only one transaction follows
            // loggedIn.
            Assert.Equal(AnalyticResult.Queued, KoDeltaDnaAPI.Get.LogRevenueTransaction(new KoRevenueEvent { kind = KoRevenueEvent.Kind.Restore }));

            RecordedEvent transaction = ddna.RecordedEvents.Last();
            Assert.Equal(new[] { "loggedIn", "transaction" }, ddna.RecordedEvents.Select(e => e.Name));
            Assert.Equal("coins_500", transaction.Parameters["transactionName"]);
            Assert.Equal("PURCHASE", transaction.Parameters["transactionType"]);
            Assert.Equal("T-1", transaction.Parameters["transactionID"]);
            Assert.Equal("coins_500", transaction.Parameters["productID"]);
            var spent = (Dictionary<string, object>)((Dictionary<string, object>)transaction.Parameters["productsSpent"])["realCurrency"];
            Assert.Equal("USD", spent["realCurrencyType"]);
            Assert.Equal(499, spent["realCurrencyAmount"]);
        }

        [Fact]
        public void EventsBeforeTheSdkStartsAreReportedNotReadyAndNotRecorded()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // The prefab is started without a profile id, so the SDK has not started yet.
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Boot/Analytics"));
            UnityHost.RunFrame();
            // RecordEvent records nothing here; CustomEvent and LogRevenueTransaction answer
            // NotReady.
            AnalyticsManager.RecordEvent(new ShopOpenedEvent("shop"));
            Assert.Equal(AnalyticResult.NotReady, KoAnalytics.CustomEvent("shopOpened", new Dictionary<string, object>()));
            Assert.Equal(AnalyticResult.NotReady, KoDeltaDnaAPI.Get.LogRevenueTransaction(new KoRevenueEvent()));

            AnalyticsManager.SetProfileId("PLAYER1");

            // Setting the id later records only loggedIn, so nothing sent before the start is
            // replayed.
            Assert.Equal(new[] { "loggedIn" }, KoDeltaDnaAPI.Get.GetComponentInChildren<DDNA>().RecordedEvents.Select(e => e.Name));
        }

        [Fact]
        public void AnEmptyEngagementAnswerIsReportedFailedOrEmpty()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            StartAnalytics();
            int failedOrEmpty = 0;
            // The handler counts how many times an engagement comes back failed or empty.
            KoDeltaDnaAPI.Get.onEngagementFailedOrEmpty += () => failedOrEmpty++;
            var engagement = new Engagement("inbox");
            KoDeltaDnaAPI.Get.RequestEngagement(engagement);
            UnityHost.RunFrames(2);

            // One empty answer to the "inbox" engagement counts once, though its status is 200 and
            // its parameters still carry a gameID.
            Assert.Equal(1, failedOrEmpty);
            Assert.Equal(200, engagement.StatusCode);
            Assert.Equal("Snails", engagement.Parameters["gameID"]);
        }

        [Fact]
        public void AssetLoaderLoadsAssetsAtlasSpritesAndJsonThroughResources()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // Starting the inbox is what registers the resource asset loader, which must be the
            // only loader.
            StartMailMan();
            IAssetLoader assets = KoAssetLoader.assetLoaders.Single();

            var prefab = (GameObject)assets.LoadAsset("Boot/Analytics", typeof(GameObject));
            // The part after '@' names a sprite inside the atlas named before it; the loaded
            // sprite is named Cannon.
            Sprite sprite = assets.LoadSprite("UI/Icons@Cannon");
            var json = KoAssetLoader.LoadJsonData<Dictionary<string, object>>("Boot/Analytics");
            var fallback = new Dictionary<string, object>();
            object loadedAsync = null;
            KoUnityResourceAssetLoader.instance.LoadJsonDataAsync("APIConnectionSettings", typeof(JObject), o => loadedAsync = o);

            Assert.NotNull(prefab.GetComponent<KoDeltaDnaAPI>());
            Assert.Equal("Cannon", sprite.name);
            Assert.Equal("Analytics", json["name"]);
            // A missing path returns the very fallback instance that was passed in, not a copy.
            Assert.Same(fallback, KoAssetLoader.LoadJsonData<Dictionary<string, object>>("Missing/Data", new AssetLoadOption { fallback = fallback }));
            // The async load completes outside the frame loop, so RunUntil polls with a 5 ms sleep
            // each time, up to its limit of 200.
            Assert.True(UnityHost.RunUntil(() => { Thread.Sleep(5); return loadedAsync != null; }, 200));
            Assert.Equal("APIConnectionSettings", ((JObject)loadedAsync)["type"]);
        }
    }
}
