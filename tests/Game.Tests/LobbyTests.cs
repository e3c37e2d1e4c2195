/*
 * Drives the lobby's UI components against PlayFabTitle, Photon, Steam and Unity IAP, building
 * each screen by hand. Build creates an inactive object, sets the named fields and only then
 * activates it, so the component wakes with its references in place. Each stateful test returns at
 * once when RunInFreshProgram answers true; otherwise it boots with BootToLobby, which waits until
 * EquipmentManager is initialized, and then asserts on texts, active flags and the account state
 * in PlayFabTitle. Asynchronous results are awaited with UnityHost.RunUntil or a fixed number of
 * frames, and every Unity log line goes into the static Log for tests that search for expected
 * messages.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Example;
using Lobby;
using PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class LobbyTests : TestWorld
    {
        /// <summary>
        /// Shared by all tests and never cleared here; each BootToLobby call adds another handler
        /// that stores every message with its type.
        /// </summary>
        private static readonly List<(string Text, LogType Type)> Log = new List<(string, LogType)>();

        private static void BootToLobby()
        {
            Application.logMessageReceived += (text, stack, type) => Log.Add((text, type));
            // The boot only counts as done once EquipmentManager is initialized, so the tests can
            // rely on loadouts from their first line.
            BootToLobby(() => EquipmentManager.IsInitialized);
        }

        /// <summary>The component on a new inactive object whose fields are set before it wakes.</summary>
        private static T Build<T>(string name, params (string Field, object Value)[] fields) where T : Component
        {
            var gameObject = new GameObject(name);
            // Unity does not wake a component on an inactive object, so Awake and OnEnable run at
            // SetActive(true), after the fields below are set.
            gameObject.SetActive(false);
            T component = gameObject.AddComponent<T>();
            foreach (var (field, value) in fields)
            {
                SetField(component, field, value);
            }
            gameObject.SetActive(true);
            return component;
        }

        private static CurrencyDisplay CurrencyDisplay(Component parent)
        {
            CurrencyDisplay display = Add<CurrencyDisplay>("Cost", parent);
            SetField(display, "_currencyAmount", Add<TextMeshProUGUI>("Amount", display));
            SetField(display, "_currencyIcon", Add<Image>("Icon", display));
            return display;
        }

        /// <summary>
        /// Balance for a currency code such as GP or ST in the current account of PlayFabTitle,
        /// compared with what the client shows.
        /// </summary>
        private static int Wallet(string currency)
        {
            return PlayFabTitle.CurrentAccount.VirtualCurrency[currency];
        }

        private class Shop
        {
            public UIItemShopManager Manager;
            public List<UIItemShopItem> Slots = new List<UIItemShopItem>();
            public UIPurchaseItemPopup Popup;
            public Button Buy;
            public GameObject Overlay;

            /// <summary>
            /// Each helper finds a slot's child by the name BuildShop gave it; the first
            /// TextMeshProUGUI under a slot is its title.
            /// </summary>
            public string Title(int slot) => Slots[slot].GetComponentInChildren<TextMeshProUGUI>().text;
            public TextMeshProUGUI Price(int slot) => Slots[slot].GetComponentInChildren<CurrencyDisplay>().GetComponentInChildren<TextMeshProUGUI>();
            /// <summary>
            /// Sold out means the slot's "SoldOut" overlay object is active.
            /// </summary>
            public bool SoldOut(int slot) => Slots[slot].transform.Find("SoldOut").gameObject.activeSelf;
            public void Click(int slot) => Slots[slot].GetComponent<Button>().onClick.Invoke();
        }

        /// <summary>The hub's item shop: slots in order, the purchase popup, the manager on the store "ItemShop".</summary>
        private static Shop BuildShop(int slots)
        {
            var shop = new Shop();
            for (int i = 0; i < slots; i++)
            {
                var slot = new GameObject("Slot" + i);
                // Each slot is wired while inactive and activated last, like Build does.
                slot.SetActive(false);
                UIItemShopItem item = slot.AddComponent<UIItemShopItem>();
                SetField(item, "_button", slot.AddComponent<Button>());
                SetField(item, "_titleText", Add<TextMeshProUGUI>("Title", item));
                SetField(item, "_icon", Add<Image>("Icon", item));
                SetField(item, "_overlay", Add<Image>("SoldOut", item));
                SetField(item, "_currencyDisplay", CurrencyDisplay(item));
                slot.SetActive(true);
                shop.Slots.Add(item);
            }
            shop.Buy = Add<Button>("Buy");
            shop.Overlay = new GameObject("Processing");
            // The popup's cost display is placed under the Buy button.
            shop.Popup = Build<UIPurchaseItemPopup>("PurchasePopup", ("_titleText", Add<TextMeshProUGUI>("Title")), ("_icon", Add<Image>("Icon")),
                ("_typeIcon", Add<Image>("TypeIcon")), ("_description", Add<TextMeshProUGUI>("Description")), ("_buyButton", shop.Buy),
                ("_overlay", shop.Overlay), ("_closeButtons", new[] { Add<Button>("Close") }), ("_costDisplay", CurrencyDisplay(shop.Buy)));
            // The popup starts hidden, so clicking a slot is what shows it.
            shop.Popup.gameObject.SetActive(false);
            // The manager comes last, after the slots and popup it needs exist, bound to the store
            // "ItemShop".
            shop.Manager = Build<UIItemShopManager>("ItemShop", ("_storeId", "ItemShop"), ("_purchaseItemPopup", shop.Popup), ("_shopItems", shop.Slots));
            return shop;
        }

        [Fact]
        public void ItemShopShowsEachStoreItemWithItsPriceAffordTintAndSoldOutMark()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // Owning ears_bunny from the start is the only ownership set up here; exactly one
            // slot, index 5, is expected to show sold out.
            PlayFabTitle.StarterItems.Add("ears_bunny");
            BootToLobby();
            Shop shop = BuildShop(13);
            // Waits until the last of the 13 slots has a title, which means every slot has been
            // filled.
            Assert.True(UnityHost.RunUntil(() => shop.Title(12) != "", 20));

            Assert.Equal("Assault Cannon", shop.Title(0));
            Assert.NotNull(shop.Slots[0].transform.Find("Icon").GetComponent<Image>().sprite);
            Assert.Equal("150", shop.Price(0).text);
            // Price colour shows affordability: with 200 GP at start, 150 is black and 400 is red.
            Assert.Equal(Color.black, shop.Price(0).color);
            Assert.Equal("400", shop.Price(1).text);
            Assert.Equal(Color.red, shop.Price(1).color);
            Assert.Equal("Viking Helmet", shop.Title(2));
            Assert.Equal("100", shop.Price(2).text);
            Assert.Equal("Epic Crate", shop.Title(12));
            Assert.Equal(new[] { 5 }, Enumerable.Range(0, 13).Where(shop.SoldOut));
        }

        [Fact]
        public void BuyingWithGameCurrencyDebitsGrantsEquipsAndCloses()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            Shop shop = BuildShop(13);
            Assert.True(UnityHost.RunUntil(() => shop.Title(12) != "", 20));

            // Viking Helmet costs 100; the Buy button is enabled because it is affordable.
            shop.Click(2);
            Assert.True(shop.Popup.gameObject.activeSelf);
            Assert.True(shop.Buy.interactable);
            shop.Buy.onClick.Invoke();
            // The processing overlay shows right away, before the purchase completes.
            Assert.True(shop.Overlay.activeSelf);
            Assert.True(UnityHost.RunUntil(() => shop.SoldOut(2), 20));

            Assert.False(shop.Popup.gameObject.activeSelf);
            // 200 GP minus 100 leaves 100, on the account and in CurrencyManager; the helmet is
            // granted and equipped at once.
            Assert.Equal(100, Wallet("GP"));
            Assert.Equal(100, CurrencyManager.GetCurrencyByType(Enums.CurrencyType.GP));
            Assert.True(UserInventoryManager.HasGameItem("helmet_viking"));
            Assert.Equal("helmet_viking", EquipmentManager.Loadout.Get(Constants.ItemType.helmet).GameItemId);
        }

        [Fact]
        public void UnaffordableItemCannotBeBoughtAndARefusedPurchaseReenablesBuy()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            Shop shop = BuildShop(13);
            Assert.True(UnityHost.RunUntil(() => shop.Title(12) != "", 20));
            var refusals = new List<string>();
            PurchasingManager.PurchaseGameItemFailed += refusals.Add;

            // Slot 3 is unaffordable, so Buy is disabled; invoking its onClick anyway shows no
            // overlay and raises no refusal.
            shop.Click(3);
            shop.Buy.onClick.Invoke();
            UnityHost.RunFrames(5);
            Assert.False(shop.Buy.interactable);
            Assert.False(shop.Overlay.activeSelf);
            Assert.Empty(refusals);

            // Calling PurchasingManager directly goes round the disabled button; the server
            // refuses with InsufficientFunds and the ST balance stays 500.
            PurchasingManager.PurchaseGameItem(ProfileManager.Instance.GetUnknownProfile("helmet_party_hat"));
            Assert.True(UnityHost.RunUntil(() => refusals.Count > 0, 20));
            Assert.Equal("InsufficientFunds", refusals[0]);
            Assert.Equal(500, Wallet("ST"));

            // Emptying GP on the account alone leaves the client's view unchanged, so the purchase
            // looks affordable but fails: the popup stays open, the overlay goes off and Buy is
            // enabled again.
            PlayFabTitle.CurrentAccount.VirtualCurrency["GP"] = 0;
            shop.Click(2);
            shop.Buy.onClick.Invoke();
            Assert.True(UnityHost.RunUntil(() => refusals.Count > 1, 20));
            Assert.False(shop.Overlay.activeSelf);
            Assert.True(shop.Buy.interactable);
            Assert.True(shop.Popup.gameObject.activeSelf);
            Assert.False(UserInventoryManager.HasGameItem("helmet_viking"));
        }

        [Fact]
        public void WalletShowsEachBalanceAndTheBadgeLightsWhileAnUnownedItemIsAffordable()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            Image badge = null;
            // The badge and its UICanAffordShopItemGraphic are built through the Lobby scene
            // registration instead of after the boot.
            UnityHost.RegisterScene("Lobby", () =>
            {
                badge = Add<Image>("Badge");
                badge.enabled = false;
                Build<UICanAffordShopItemGraphic>("ShopButton", ("_storeId", "ItemShop"), ("_canAffordImage", badge));
            });
            BootToLobby();
            var balances = new Dictionary<string, TextMeshProUGUI>();
            foreach (var currency in new[] { Enums.CurrencyType.GP, Enums.CurrencyType.ST })
            {
                // One wallet per currency, each with its CurrencySync given a display and a type
                // before it wakes.
                var wallet = new GameObject("Wallet" + currency);
                wallet.SetActive(false);
                CurrencyDisplay display = CurrencyDisplay(wallet.transform);
                SetField(wallet.AddComponent<CurrencySync>(), "_display", display);
                SetField(wallet.GetComponent<CurrencySync>(), "_type", currency);
                wallet.SetActive(true);
                balances[currency.ToString()] = display.GetComponentInChildren<TextMeshProUGUI>();
            }
            UnityHost.RunFrames(3);

            Assert.Equal("200", balances["GP"].text);
            Assert.Equal("500", balances["ST"].text);
            // With 200 GP at start some unowned item is affordable, so the badge is on.
            Assert.True(badge.enabled);

            // Changing the account alone does not update the client; FetchUserInventory reads it
            // again, after which GP shows 40 and the badge turns off.
            PlayFabTitle.CurrentAccount.VirtualCurrency["GP"] = 40;
            UserInventoryManager.FetchUserInventory();
            UnityHost.RunFrames(3);

            Assert.Equal("40", balances["GP"].text);
            Assert.False(badge.enabled);
        }

        [Fact]
        public void NewsShowsEachPlateWithItsMessageAndImageAndAMalformedBodyShowsNoMessage()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // A news item whose body is not in the JSON form the plates expect; its plate is still
            // made.
            PlayFabTitle.News.Add(new PlayFab.ClientModels.TitleNewsItem { NewsId = "news-bad", Title = "Broken", Body = "Message: none", Timestamp = new System.DateTime(2024, 3, 1) });
            BootToLobby();
            var spinner = new GameObject("Spinner");
            Transform container = new GameObject("Plates").transform;
            Build<UINewsDisplay>("News", ("_toggledUI", Add<ToggledUI>("NewsPanel")), ("_newsPlatePrefab", Resources.Load<UINewsPlate>("GUI/UI_NewsPlate")),
                ("_loadingSpinner", spinner), ("_container", container));
            // The spinner shows during the news fetch and hides once the plates exist.
            Assert.True(spinner.activeSelf);
            Assert.True(UnityHost.RunUntil(() => !spinner.activeSelf, 20));
            UINewsPlate[] plates = container.GetComponentsInChildren<UINewsPlate>();
            // Waits until no plate has an active "Loading" child.
            Assert.True(UnityHost.RunUntil(() => plates.All(plate => !plate.transform.Find("Loading").gameObject.activeSelf), 20));

            // Three plates; the malformed item's plate is the third, with no message and no
            // sprite, and an error is logged for it.
            Assert.Equal(3, plates.Length);
            Assert.Equal("Crown your snail with flowers: the Garden Pack is in the store.", plates[0].GetComponentInChildren<TextMeshProUGUI>().text);
            Assert.Equal("The hub is open. Grab a cannon and head to the battle gate.", plates[1].GetComponentInChildren<TextMeshProUGUI>().text);
            Assert.True(plates[0].GetComponentInChildren<Image>().sprite.texture.width > 2);
            Assert.True(string.IsNullOrEmpty(plates[2].GetComponentInChildren<TextMeshProUGUI>().text));
            Assert.Null(plates[2].GetComponentInChildren<Image>().sprite);
            Assert.Contains(("Error: Title News Broken Json format is not setup correctly!", LogType.Error), Log);
        }

        private static UITwinFieldsValidator TwinFields(string name, out TMP_InputField field, out TMP_InputField confirm)
        {
            field = Add<TMP_InputField>(name);
            confirm = Add<TMP_InputField>(name + "Confirm");
            // Wraps a field and its confirmation field; registration stays disabled while the two
            // texts differ.
            return Build<UITwinFieldsValidator>(name + "Validator", ("_field", field), ("_confirmField", confirm));
        }

        [Fact]
        public void RegistrationLinksMatchingEmailAndPasswordOnceTermsAreAcceptedAndDisablesCreateAccount()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            Button register = Add<Button>("Register"), createAccount = Add<Button>("CreateAccount");
            Toggle terms = Add<Toggle>("Terms"), optIn = Add<Toggle>("OptIn");
            var confirmPopup = new GameObject("Confirm");
            confirmPopup.SetActive(false);
            var popup = new GameObject("Registration");
            popup.SetActive(false);
            // The create-account button opens the registration popup, which is inactive until
            // then.
            Build<UIAccountRegistrationButton>("CreateAccountButton", ("_createAccountButtons", new[] { createAccount }), ("_accountRegistrationPopup", popup));
            UIAccountRegistration registration = popup.AddComponent<UIAccountRegistration>();
            SetField(registration, "_emailValidator", TwinFields("Email", out TMP_InputField email, out TMP_InputField emailAgain));
            SetField(registration, "_passwordValidator", TwinFields("Password", out TMP_InputField password, out TMP_InputField passwordAgain));
            SetField(registration, "_termsToggle", terms);
            SetField(registration, "_emailOptInToggle", optIn);
            SetField(registration, "_registerButton", register);
            SetField(registration, "_errorText", Add<TextMeshProUGUI>("Error"));
            SetField(registration, "_confirmPopup", confirmPopup);
            SetField(registration, "_confirmButton", Add<Button>("ConfirmOk"));
            SetField(registration, "_closeButton", Add<Button>("Close"));
            SetField(registration, "_mailChimpSubscriber", Build<MailChimpSubscriber>("MailChimp", ("_apiKey", "0123abcd-us6"), ("_listId", "snails")));

            createAccount.onClick.Invoke();
            Assert.True(popup.activeSelf);
            email.text = emailAgain.text = "shelly@example.com";
            password.text = "slow-and-steady";
            // The passwords differ by one character.
            passwordAgain.text = "slow-and-stead";
            terms.isOn = optIn.isOn = true;
            UnityHost.RunFrame();
            // Mismatched passwords keep Register disabled even with terms accepted, and invoking
            // it anyway sets no email.
            Assert.False(register.interactable);
            register.onClick.Invoke();
            UnityHost.RunFrames(3);
            Assert.Null(PlayFabTitle.CurrentAccount.Email);
            passwordAgain.text = "slow-and-steady";
            // Matching fields are not enough: Register enables only once the terms toggle is on.
            terms.isOn = false;
            UnityHost.RunFrame();
            Assert.False(register.interactable);
            terms.isOn = true;
            UnityHost.RunFrame();
            Assert.True(register.interactable);
            // Create Account is still enabled before registration succeeds.
            Assert.True(createAccount.interactable);

            register.onClick.Invoke();
            Assert.True(UnityHost.RunUntil(() => confirmPopup.activeSelf, 20));
            UnityHost.RunFrames(2);

            // After the confirm popup the account has the email, the opt-in stored as the string
            // "True", and Create Account is disabled.
            Assert.Equal("shelly@example.com", PlayFabTitle.CurrentAccount.Email);
            Assert.Equal("True", PlayFabTitle.CurrentAccount.Data["emailOptIn"].Value);
            Assert.False(createAccount.interactable);
            // The mailing-list subscription cannot connect here; it only logs a warning and
            // registration still completes.
            Assert.Contains(("[MailChimpSubscriber] Could not subscribe shelly@example.com: Cannot connect to destination host", LogType.Warning), Log);
        }

        [Fact]
        public void LogoutUnlinksTheDeviceAndASecondUnlinkShowsTheFailedPopup()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            Button logout = Add<Button>("Logout"), confirm = Add<Button>("ConfirmLogout");
            GameObject confirmPopup = new GameObject("ConfirmPopup"), relaunch = new GameObject("Relaunch"), failed = new GameObject("Failed");
            foreach (GameObject popup in new[] { confirmPopup, relaunch, failed })
            {
                popup.SetActive(false);
            }
            Build<UILogoutController>("Logout", ("_logoutButton", logout), ("_confirmLogoutPopup", confirmPopup), ("_confirmLogoutButton", confirm),
                ("_relaunchPopup", relaunch), ("_logoutFailedPopup", failed));

            logout.onClick.Invoke();
            Assert.True(confirmPopup.activeSelf);
            confirm.onClick.Invoke();
            // The first confirm unlinks the device's custom id and shows the relaunch popup, not
            // the failed one.
            Assert.True(UnityHost.RunUntil(() => relaunch.activeSelf, 20));
            Assert.Null(PlayFabTitle.CurrentAccount.CustomId);
            Assert.False(failed.activeSelf);

            // A second unlink fails and shows the failed popup.
            confirm.onClick.Invoke();
            Assert.True(UnityHost.RunUntil(() => failed.activeSelf, 20));
        }

        [Fact]
        public void DisplayNameEntryRefusesInvalidAndTakenNamesThenSetsTheNameShownToThePlayer()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // "Speedy" belongs to another account, so it is unavailable here.
            PlayFabTitle.AddAccount("other-device", "Speedy");
            BootToLobby();
            TextMeshProUGUI shownName = Add<TextMeshProUGUI>("Name");
            Build<UIDisplayNameController>("DisplayName", ("_displayName", shownName));
            Button submit = Add<Button>("Submit");
            InputField input = Add<InputField>("Input");
            TextMeshProUGUI feedback = Add<TextMeshProUGUI>("Feedback"), submitText = Add<TextMeshProUGUI>("SubmitText");
            ToggledUI panel = Add<ToggledUI>("NameEntry");
            panel.gameObject.SetActive(false);
            Build<DisplayNameEntryController>("NameEntryController", ("_button", submit), ("_buttonText", submitText), ("_displayName", input),
                ("_feedback", feedback), ("_toggledUI", panel));
            UnityHost.RunFrame();
            // Before any name is set, the shown name is the anonymous gamer tag.
            Assert.Equal(UserManager.AnonymousUserGamerTag, shownName.text);

            // Show filters the suggested name: "Sh*lly" becomes "Shlly".
            DisplayNameEntryController.Show("Pick a name", "Sh*lly");
            Assert.True(panel.IsShown);
            Assert.Equal("Shlly", input.text);
            input.text = "Sh3lly!";
            // "Sh3lly!" is refused at once with no server check: the feedback appears immediately
            // and Submit stays enabled.
            submit.onClick.Invoke();
            Assert.Equal("That display name contains invalid characters", feedback.text);
            Assert.True(submit.interactable);
            input.text = "Speedy";
            // A valid but taken name goes to the server: Submit is disabled and reads
            // "Checking..." until the answer comes back.
            submit.onClick.Invoke();
            Assert.Equal("Checking...", submitText.text);
            Assert.False(submit.interactable);
            Assert.True(UnityHost.RunUntil(() => submit.interactable, 20));
            Assert.Equal("That display name is unavailable", feedback.text);
            input.text = "Shelly";
            submit.onClick.Invoke();
            Assert.True(UnityHost.RunUntil(() => !panel.IsShown, 20));

            Assert.Equal("Shelly", PlayFabTitle.CurrentAccount.DisplayName);
            // Accepting a name also records HasEditedDisplayName as 1 in PlayerPrefs.
            Assert.Equal(1, PlayerPrefs.GetInt("HasEditedDisplayName"));
            // A newly built display shows the new name right away.
            Build<UIDisplayNameController>("DisplayName", ("_displayName", shownName));
            Assert.Equal("Shelly", shownName.text);
        }

        [Fact]
        public void OpeningAndClosingTheShopAndTheInventoryReachTheAnalyticsDestination()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            // No slots are needed, only a manager on store "ItemShop"; the shop panel is parented
            // under it, and its close event carries that id.
            Shop shop = BuildShop(0);
            var shopPanel = new GameObject("ShopPanel");
            shopPanel.SetActive(false);
            shopPanel.transform.SetParent(shop.Manager.transform);
            shopPanel.AddComponent<AnalyticsNotifyShopStateUpdated>();
            var inventoryPanel = new GameObject("InventoryPanel");
            inventoryPanel.SetActive(false);
            inventoryPanel.AddComponent<AnalyticsNotifyInventoryStateUpdated>();
            List<DeltaDNA.RecordedEvent> recorded = DeltaDNA.DDNA.Instance.RecordedEvents;
            int before = recorded.Count;

            // Switching each panel on then off yields an opened and a closed event, in this order.
            shopPanel.SetActive(true);
            shopPanel.SetActive(false);
            inventoryPanel.SetActive(true);
            inventoryPanel.SetActive(false);
            UnityHost.RunFrames(2);

            Assert.Equal(new[] { "shopOpened", "shopClosed", "inventoryOpened", "inventoryClosed" }, recorded.Skip(before).Select(e => e.Name));
            Assert.Equal("ItemShop", recorded[before + 1].Parameters["shopId"]);
            // The inventory close event carries the current loadout.
            Assert.Equal(EquipmentManager.CurrentLoadout, recorded[before + 3].Parameters["newLoadout"]);
        }

        [Fact]
        public void InventoryThroughTheEquipmentMenuListsOwnedItemsSortsPreviewsTheSelectionAndClosingCommitsTheLoadout()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // iap_gp_small is owned as well but does not appear among the listed rows.
            PlayFabTitle.StarterItems.AddRange(new[] { "helmet_viking", "eyes_googly", "eyes_starry", "iap_gp_small" });
            BootToLobby();
            TMP_Dropdown sort = Add<TMP_Dropdown>("Sort");
            // The filter options' order sets both the default row order and the indexes of the
            // sort dropdown.
            var types = new List<Constants.ItemType> { Constants.ItemType.weapon, Constants.ItemType.helmet, Constants.ItemType.eyes, Constants.ItemType.tombstone };
            UIEquipmentList list = Build<UIEquipmentList>("List", ("_prefab", Resources.Load<UIEquipmentItem>("GUI/UI_EquipmentItem")), ("_itemFilter", sort), ("_filterOptions", types));
            var model = new GameObject("Preview");
            model.SetActive(false);
            PreviewEquipmentController preview = model.AddComponent<PreviewEquipmentController>();
            SetField(preview, "_weaponContainer", model.transform);
            SetField(preview, "_tombstoneContainer", model.transform);
            PrefabEquipmentSlot helmet = Add<PrefabEquipmentSlot>("Helmet", preview), eyes = Add<PrefabEquipmentSlot>("Eyes", preview);
            SetField(helmet, "_type", Constants.ItemType.helmet);
            SetField(eyes, "_type", Constants.ItemType.eyes);
            model.SetActive(true);
            var texts = new[] { "_title", "_description", "_damage", "_reloadSpeed", "_fireRate", "_ammo" }.Select(field => (field, (object)Add<TextMeshProUGUI>(field)));
            UIEquipmentDetails details = Build<UIEquipmentDetails>("Details", texts.Append(("_attributes", new GameObject("Attributes"))).ToArray());
            KeyToggledUI panel = Add<KeyToggledUI>("Equipment");
            Build<UIEquipmentManager>("EquipmentManager", ("_keyToggledUI", panel), ("_equipmentList", list), ("_preview", preview), ("_details", details),
                ("_classIcon", Add<Image>("ClassIcon")), ("_className", Add<TextMeshProUGUI>("ClassName")));
            UnityHost.RunFrames(2);
            UIEquipmentItem[] Rows() => list.GetComponentsInChildren<UIEquipmentItem>().OrderBy(row => row.transform.GetSiblingIndex()).ToArray();
            UIEquipmentItem Row(string id) => Rows().Single(row => row.profile.GameItemId == id);

            panel.Show();
            // Rows follow the option order (weapon, helmet, eyes, tombstone); only the equipped
            // cannon and basic tombstone are on.
            Assert.Equal(new[] { "weapon_cannon", "helmet_viking", "eyes_starry", "eyes_googly", "tombstone_basic" }, Rows().Select(row => row.profile.GameItemId));
            Assert.Equal(new[] { true, false, false, false, true }, Rows().Select(row => row.Toggle.isOn));
            Assert.NotNull(preview.WeaponLoadout.GetComponent<CannonWeapon>());
            // Option 3 is tombstone: that type moves first and the others keep their order.
            sort.value = 3;
            Assert.Equal(new[] { "tombstone_basic", "weapon_cannon", "helmet_viking", "eyes_starry", "eyes_googly" }, Rows().Select(row => row.profile.GameItemId));

            Row("helmet_viking").Toggle.isOn = true;
            Row("eyes_googly").Toggle.isOn = true;
            // Eyes are a single choice: turning on starry turns googly off.
            Row("eyes_starry").Toggle.isOn = true;
            Assert.False(Row("eyes_googly").Toggle.isOn);
            // One frame later the preview shows the selection, but the stored loadout is unchanged
            // until the panel closes: eyes still read NoEyesProfile.
            UnityHost.RunFrame();
            Assert.StartsWith("VikingHelmet", helmet.GetComponentInChildren<LoadoutController>().name);
            Assert.StartsWith("StarryEyes", eyes.GetComponentsInChildren<LoadoutController>().Single().name);
            Assert.Equal(ProfileManager.NoEyesProfile, EquipmentManager.Loadout.Get(Constants.ItemType.eyes));

            // Hide commits the loadout: CurrentLoadout reaches the Photon player's properties at
            // once and the account's data later, hence the wait.
            panel.Hide();
            Assert.Equal(new[] { "helmet_viking", "eyes_starry" }, new[] { Constants.ItemType.helmet, Constants.ItemType.eyes }.Select(type => EquipmentManager.Loadout.Get(type).GameItemId));
            Assert.Contains("eyes_starry", EquipmentManager.CurrentLoadout);
            Assert.Equal(EquipmentManager.CurrentLoadout, PhotonNetwork.player.CustomProperties["CurrentLoadout"]);
            Assert.True(UnityHost.RunUntil(() => PlayFabTitle.CurrentAccount.Data.TryGetValue("CurrentLoadout", out var saved) && saved.Value == EquipmentManager.CurrentLoadout, 200));
        }

        [Fact]
        public void EquipmentPanelOpensOnTheInventoryWithItsPreviewTabsSwitchAndTheSpinnerTurnsTheModel()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            GameObject inventoryTab = new GameObject("InventoryList"), shopTab = new GameObject("ItemShop"), preview = new GameObject("Preview");
            Button inventoryButton = Add<Button>("InventoryButton"), shopButton = Add<Button>("ShopButton");
            UIEquipmentTabsController tabs = Build<UIEquipmentTabsController>("Tabs", ("_inventoryTabItems", new[] { inventoryTab }), ("_shopTabItems", new[] { shopTab }),
                ("_inventoryButton", inventoryButton), ("_shopButton", shopButton));
            var switched = new List<UIEquipmentTab>();
            tabs.TabSwitched += switched.Add;
            var panel = new GameObject("Equipment");
            panel.SetActive(false);
            UIEquipmentToggledUI equipment = panel.AddComponent<UIEquipmentToggledUI>();
            SetField(equipment, "_preview", preview);
            SetField(equipment, "_tabController", tabs);
            panel.SetActive(true);
            // The panel is closed before the first Show below.
            equipment.Hide();
            Transform model = new GameObject("Model").transform;
            EquipmentPreviewSpinner spinner = Build<EquipmentPreviewSpinner>("Spinner", ("_modelToSpin", model));

            // Show opens on the inventory tab with the preview active and not parented under
            // anything.
            equipment.Show();
            Assert.True(panel.activeSelf && preview.activeSelf && inventoryTab.activeSelf);
            Assert.False(shopTab.activeSelf);
            Assert.Null(preview.transform.parent);
            shopButton.onClick.Invoke();
            Assert.True(shopTab.activeSelf);
            Assert.False(inventoryTab.activeSelf);
            // Dragging 30 to the left turns the model to a y angle of 30, against the drag, one
            // degree per unit of delta.
            spinner.Drag(new UnityEngine.EventSystems.PointerEventData(null) { delta = new Vector2(-30, 0) });
            Assert.Equal(30, model.localEulerAngles.y, 3);
            equipment.Hide();
            Assert.False(panel.activeSelf || preview.activeSelf);
            // Reopening returns to Inventory and raises TabSwitched again, three switches in all.
            equipment.Show();
            Assert.True(inventoryTab.activeSelf);
            Assert.Equal(new[] { UIEquipmentTab.Inventory, UIEquipmentTab.ItemShop, UIEquipmentTab.Inventory }, switched);
        }

        private class CoinStore
        {
            public Transform Packs;
            public GameObject Overlay, Succeeded, Failed;

            /// <summary>
            /// Finds a named child text of the pack at that index in the container.
            /// </summary>
            public string Text(int pack, string child) => Packs.GetChild(pack).Find(child).GetComponent<TextMeshProUGUI>().text;
            public void Buy(int pack) => Packs.GetChild(pack).GetComponent<Button>().onClick.Invoke();
        }

        /// <summary>The coin store panel, once Unity IAP has been set up with the packs.</summary>
        private static CoinStore BuildCoinStore()
        {
            var store = new CoinStore { Packs = new GameObject("Packs").transform, Overlay = new GameObject("Processing"), Succeeded = new GameObject("Succeeded"), Failed = new GameObject("Failed") };
            foreach (GameObject shown in new[] { store.Overlay, store.Succeeded, store.Failed })
            {
                shown.SetActive(false);
            }
            // IAP must have finished its setup during the boot; the store controller is built only
            // after that.
            Assert.Contains(("[IAPManager] IAP Manager Initialized", LogType.Log), Log);
            Build<UIIAPController>("CoinStore", ("_storeItemContainer", store.Packs), ("_iapStoreItemPrefab", Resources.Load<UIIAPStoreItem>("GUI/UI_IAPStoreItem")),
                ("_processingOverlay", store.Overlay), ("_purchaseSuccessfulPopup", store.Succeeded), ("_purchaseFailedPopup", store.Failed));
            return store;
        }

        [Fact]
        public void CoinStoreListsThePacksAndAnUnpaidPurchaseShowsTheFailedPopup()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            CoinStore store = BuildCoinStore();

            Assert.Equal(3, store.Packs.childCount);
            Assert.Equal("Sack of Gold", store.Text(1, "Title"));
            // Expected texts use the current culture's number and currency formats, so the asserts
            // hold on any locale.
            Assert.Equal(600.ToString("N0"), store.Text(1, "CoinAmount"));
            Assert.Equal(4.99f.ToString("C"), store.Text(1, "Price"));
            store.Buy(1);
            // The overlay shows at once; a declined payment hides it and shows the failed popup.
            Assert.True(store.Overlay.activeSelf);
            Assert.True(UnityHost.RunUntil(() => store.Failed.activeSelf, 20));
            Assert.False(store.Overlay.activeSelf || store.Succeeded.activeSelf);
            // The reason is logged, and GP stays at 200.
            Assert.Contains(Log, line => line.Text.EndsWith("Reason: PaymentDeclined"));
            Assert.Equal(200, Wallet("GP"));
        }

        /// <summary>
        /// On an Android player a test-paid purchase sends Google Play's purchase data to PlayFab, which grants
        /// the pack's GP once; the inventory is fetched again and the success popup shows.
        /// </summary>
        [Fact]
        public void PaidPurchaseOnAndroidIsValidatedByPlayFabAndGrantsThePackOnce()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // The platform is set before the boot, so the Android path is taken from the start.
            Application.platform = RuntimePlatform.Android;
            BootToLobby();
            CoinStore store = BuildCoinStore();
            UnityEngine.Purchasing.StandInStore.NextPurchaseSucceeds = true;

            store.Buy(1);
            Assert.True(UnityHost.RunUntil(() => store.Succeeded.activeSelf, 20));
            // Ten more frames check the pack is granted once: 200 plus 600 gives 800, not 1400.
            UnityHost.RunFrames(10);

            Assert.False(store.Overlay.activeSelf || store.Failed.activeSelf);
            Assert.Equal(800, Wallet("GP"));
            Assert.Equal(800, CurrencyManager.GetCurrencyByType(Enums.CurrencyType.GP));
        }

        /// <summary>
        /// The store answers paid and issues a receipt, but on a desktop player ProcessPurchase has no
        /// platform branch that sends it to PlayFab: nothing is validated or granted, no popup shows,
        /// and the overlay waits for the purchase timeout.
        /// </summary>
        [Fact]
        public void PaidPurchaseOnADesktopPlayerIsNeverValidatedSoGrantsNothing()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            CoinStore store = BuildCoinStore();
            UnityEngine.Purchasing.StandInStore.NextPurchaseSucceeds = true;

            store.Buy(1);
            // A receipt is issued, so the store did answer paid.
            Assert.True(UnityHost.RunUntil(() => PlayFabTitle.IssuedReceipts.Count > 0, 20));
            // The overlay only clears at the purchase timeout, which can take many frames, hence
            // the larger limit.
            Assert.True(UnityHost.RunUntil(() => !store.Overlay.activeSelf, 1300));

            Assert.False(store.Succeeded.activeSelf || store.Failed.activeSelf);
            Assert.Equal(200, Wallet("GP"));
            Assert.Equal(200, CurrencyManager.GetCurrencyByType(Enums.CurrencyType.GP));
            // At least 60 seconds of game time have passed before the overlay cleared.
            Assert.True(Time.time >= 60);
        }

        private class FeaturedKit
        {
            public UIFeaturedDLC Tile;
            public Transform Items, PopupItems;
            public UIPurchaseKitPopup Popup;
            public DLCValidationOverlayPopup Processing;
            public GameObject Owned;
            public Button Buy;

            public string Text(Component panel, string child) => panel.transform.Find(child).GetComponent<TextMeshProUGUI>().text;
        }

        /// <summary>
        /// Base popup with title and close button as children; it stays inactive, so the caller can
        /// set more fields before it is shown.
        /// </summary>
        private static T Popup<T>(string name) where T : BasePopup
        {
            var popup = new GameObject(name);
            popup.SetActive(false);
            T component = popup.AddComponent<T>();
            SetField(component, "_title", Add<TextMeshProUGUI>("Title", component));
            SetField(component, "_closeButton", Add<Button>("Close", component));
            return component;
        }

        /// <summary>The hub's featured DLC tile with its kit popup and the purchase processing popup.</summary>
        private static FeaturedKit BuildFeaturedKit()
        {
            var kit = new FeaturedKit { Items = new GameObject("Items").transform, PopupItems = new GameObject("KitItems").transform, Owned = new GameObject("Owned"), Buy = Add<Button>("Buy") };
            // The tile and the kit popup use the same row prefab for the bundle's items.
            var rowPrefab = Resources.Load<UIFeaturedDLCItem>("GUI/UI_FeaturedDLCItem");
            kit.Popup = Popup<UIPurchaseKitPopup>("KitPopup");
            SetField(kit.Popup, "_cost", Add<TextMeshProUGUI>("Cost", kit.Popup));
            SetField(kit.Popup, "_description", Add<TextMeshProUGUI>("Description", kit.Popup));
            SetField(kit.Popup, "_dlcItemPrefab", rowPrefab);
            SetField(kit.Popup, "_dlcItemContainer", kit.PopupItems);
            SetField(kit.Popup, "_buyButton", kit.Buy);
            SetField(kit.Popup, "_overlay", new GameObject("Overlay"));
            kit.Processing = Popup<DLCValidationOverlayPopup>("Processing");
            var tile = new GameObject("FeaturedDLC");
            // The tile is wired while inactive and activated last; one frame is run so it fills in
            // before the kit is returned.
            tile.SetActive(false);
            kit.Tile = tile.AddComponent<UIFeaturedDLC>();
            SetField(kit.Tile, "_button", tile.AddComponent<Button>());
            SetField(kit.Tile, "_dlcName", Add<TextMeshProUGUI>("Name", kit.Tile));
            SetField(kit.Tile, "_cost", Add<TextMeshProUGUI>("Cost", kit.Tile));
            SetField(kit.Tile, "_icon", Add<Image>("Icon", kit.Tile));
            SetField(kit.Tile, "_background", tile.AddComponent<Image>());
            SetField(kit.Tile, "_dlcItemPrefab", rowPrefab);
            SetField(kit.Tile, "_dlcItemContainer", kit.Items);
            SetField(kit.Tile, "_purchaseKitPopup", kit.Popup);
            SetField(kit.Tile, "_overlay", kit.Owned);
            SetField(kit.Tile, "_dlcValidationOverlayPopup", kit.Processing);
            tile.SetActive(true);
            UnityHost.RunFrame();
            return kit;
        }

        [Fact]
        public void FeaturedKitShowsTheBundleAndItsBuyOpensTheSteamStorePageUntilTheOverlayCloses()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            FeaturedKit kit = BuildFeaturedKit();

            Assert.Equal("Garden Pack", kit.Text(kit.Tile, "Name"));
            // The price is shown with '$' and two decimals, and the tile takes the kit's
            // background colour.
            Assert.Equal($"${4.99f:#.00}", kit.Text(kit.Tile, "Cost"));
            Assert.Equal(new Color32(0x3A, 0x7D, 0x44, 0xFF), (Color32)kit.Tile.GetComponent<Image>().color);
            Assert.Equal(3, kit.Items.childCount);
            Assert.False(kit.Owned.activeSelf);

            kit.Tile.GetComponent<Button>().onClick.Invoke();
            Assert.True(kit.Popup.gameObject.activeSelf);
            Assert.Equal("Garden Pack", kit.Text(kit.Popup, "Title"));
            Assert.Equal(3, kit.PopupItems.childCount);
            UnityHost.RunFrame();
            // Buy opens the Steam store overlay at the DLC's app id instead of buying in game; the
            // popup stays open while the overlay is active.
            kit.Buy.onClick.Invoke();
            Assert.True(Steamworks.SteamOverlay.IsActive);
            Assert.Equal(700010u, Steamworks.SteamOverlay.StoreAppId);
            UnityHost.RunFrames(2);
            Assert.True(kit.Popup.gameObject.activeSelf);

            // Closing the overlay without a purchase closes the popup, clears its rows and leaves
            // the DLC unowned.
            Steamworks.SteamOverlay.Close();
            UnityHost.RunFrames(2);
            Assert.False(kit.Popup.gameObject.activeSelf);
            Assert.Equal(0, kit.PopupItems.childCount);
            Assert.False(kit.Owned.activeSelf || kit.Processing.gameObject.activeSelf);
            Assert.False(Steamworks.SteamOwnership.IsOwned(700010));
        }

        [Fact]
        public void DlcValidationGrantsNothingUnownedAndABoughtDlcGrantsItsBundleBehindTheProcessingPopup()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            FeaturedKit kit = BuildFeaturedKit();
            Assert.True(DLCManager.IsInitialized);
            // No bundle is in the inventory at the start.
            Assert.DoesNotContain(PlayFabTitle.CurrentAccount.Inventory, item => item.ItemClass == "bundle");

            // Marking the DLC owned is noticed within RunUntil's limit of 5: the processing popup
            // shows and the tile's owned overlay turns on.
            Steamworks.SteamOwnership.SetOwned(700010, true);
            Assert.True(UnityHost.RunUntil(() => kit.Processing.gameObject.activeSelf, 5));
            Assert.Equal("Processing purchase...", kit.Text(kit.Processing, "Title"));
            Assert.True(kit.Owned.activeSelf);
            Assert.True(UnityHost.RunUntil(() => !kit.Processing.gameObject.activeSelf, 20));

            // The owned DLC's bundle and its contents are granted; another bundle is not.
            Assert.True(UserInventoryManager.HasGameItem("bundle_garden_pack"));
            Assert.True(UserInventoryManager.HasGameItem("helmet_flower_crown"));
            Assert.False(UserInventoryManager.HasGameItem("bundle_founders_pack"));
        }

        [Fact]
        public void ProfilesParseTheirDataOnAnyLocaleAndCopiesKeepTheirTypeAndData()
        {
            var pack = new GameItem { GameItemId = "iap_gp_small", ItemType = "inAppPurchase", CustomData = "{\"IsConsumable\":true}", CurrencyBundle = new Dictionary<Enums.CurrencyType, uint>() };
            // Clone keeps the IAPProfile type and its parsed IsConsumable.
            BaseProfile copy = new IAPProfile(pack).Clone();
            Assert.Equal(Constants.ItemType.inAppPurchase, copy.ProfileType);
            Assert.True(((IAPProfile)copy).IsConsumable);
            // Copying an InventoryItem built from an ItemInstance with no custom data gives empty
            // Data.
            Assert.Empty(new InventoryItem(new InventoryItem(new PlayFab.ClientModels.ItemInstance { ItemId = "helmet_viking" })).Data);

            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE uses ',' as its decimal separator; the expected 0.5 and 0.25 show the catalog
            // data is read the same as under any other culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var cannon = new WeaponProfile(new GameItem { GameItemId = "weapon_cannon", ItemType = "weapon", CustomData = PlayFabTitle.FindCatalogItem(null, "weapon_cannon").CustomData });
                Assert.Equal(new[] { 0.5f, 0.25f }, cannon.DamageableSettings);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ADisplayNameAndNewsPlatesDestroyedBeforeTheirFetchesEndAreNotWrittenByThem()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            PlayFabTitle.AddAccount(SystemInfo.deviceUniqueIdentifier, "Shelly");
            TextMeshProUGUI shownName = Add<TextMeshProUGUI>("Name");
            // The display is built before the boot, so its name fetch starts early.
            Build<UIDisplayNameController>("DisplayName", ("_displayName", shownName));
            BootToLobby();
            // Assert.False on a UnityEngine.Object passes when it has been destroyed; the fetch
            // that ended later did not write the text.
            Assert.False(shownName);
            Assert.Equal("", shownName.text);

            Transform container = new GameObject("Plates").transform;
            Build<UINewsDisplay>("News", ("_toggledUI", Add<ToggledUI>("NewsPanel")), ("_newsPlatePrefab", Resources.Load<UINewsPlate>("GUI/UI_NewsPlate")),
                ("_loadingSpinner", new GameObject("Spinner")), ("_container", container));
            var images = new List<Image>();
            // The handler records the first image in the container each time news arrives.
            TitleNewsManager.Fetched += news => images.Add(container.GetComponentInChildren<Image>());
            TitleNewsManager.Fetch();
            // Waits for two fetches and a sprite on the container's current image.
            Assert.True(UnityHost.RunUntil(() => images.Count == 2 && container.GetComponentInChildren<Image>().sprite != null, 20));
            // The image recorded at the first fetch has been destroyed and never got a sprite.
            Assert.False(images[0]);
            Assert.Null(images[0].sprite);
        }
    }
}
