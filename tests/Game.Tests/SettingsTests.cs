/*
 * Drives the audio, settings, input and shared UI components through a host that runs Unity frames
 * on demand. The three fixtures share one teardown: destroy every GameObject, then run a frame so
 * the deferred destroys and their OnDestroy handlers finish before base cleanup. SettingsTests
 * covers AudioManager volumes and fades, setting controls that save through PlayerPrefsManager and
 * notify its listeners, resolutions, input-toggled panels, tabs and fades. SharedUiTests covers
 * flows that need a booted lobby, along with popups and small widgets. SettingsMenuTests builds
 * the whole settings menu in code and checks start-up, discarding, saving and leaving a match.
 */
using System.Collections.Generic;
using System.Linq;
using Constants;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SettingsTests : TestWorld
    {
        public override void Dispose()
        {
            // Through OnDestroy, so the PlayerPrefsManager listeners leave with their objects.
            foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
            {
                Object.Destroy(go);
            }
            // Object.Destroy only takes effect at the end of a frame, so this frame is what
            // actually removes the objects.
            UnityHost.RunFrame();
            // The input fact ends with the Inventory button held down, so it is released here to
            // keep that press out of the next fact.
            Rewired.ReInput.players.GetPlayer(0).SetButton((int)SkyVuInput.Options.Inventory, false);
            base.Dispose();
        }

        private static AudioSource Source(AudioManager audio, string name)
        {
            // Single throws unless exactly one child source has that name, so a renamed or
            // duplicated source fails the fact at once.
            return audio.GetComponentsInChildren<AudioSource>().Single(s => s.gameObject.name == name);
        }

        [Fact]
        public void AudioPlaysUiSoundsAndMusicAtTheSavedVolumesAndFadesMusicOut()
        {
            // The effects volume is saved before any sound plays, so the tap below must play at
            // 0.5.
            PlayerPrefs.SetFloat("SoundEffectsVolume", 0.5f);
            AudioManager audio = AudioManager.Instance;
            AudioSource effects = Source(audio, "SoundEffectsAudioSource");
            AudioSource music = Source(audio, "MusicAudioSource");

            // An unknown clip name plays nothing.
            audio.PlayResourceAudioClip("NoSuchSound");
            Assert.False(effects.isPlaying);
            audio.PlayUISoundEffect(Enums.UISoundEffect.GenericTap);
            Assert.True(effects.isPlaying);
            Assert.Equal(0.5f, effects.volume);

            audio.PlayMusic(Resources.Load<AudioClip>("Music/Lobby"), 0.5f);
            Assert.True(music.isPlaying && music.loop);
            // 0.25 is the 0.5 passed in, scaled by the music level of 0.5 that the source returns
            // to after the fade.
            Assert.Equal(0.25f, music.volume);
            audio.FadeOutMusic(1f);
            UnityHost.RunFrames(2);
            // Two frames into a one-second fade, the volume must be partway down, between 0.01 and
            // 0.24.
            Assert.InRange(music.volume, 0.01f, 0.24f);
            Assert.True(UnityHost.RunUntil(() => !music.isPlaying, 100));
            // When the fade ends the music stops and the source returns to its 0.5 level, so the
            // next track does not start silent.
            Assert.Equal(0.5f, music.volume);
        }

        [Fact]
        public void MusicPlaysAgainAfterItsFadeAndAnEarlierFadeLeavesNewMusicPlaying()
        {
            AudioManager audio = AudioManager.Instance;
            AudioSource music = Source(audio, "MusicAudioSource");
            var lobby = Resources.Load<AudioClip>("Music/Lobby");

            audio.PlayMusic(lobby);
            audio.FadeOutMusic(1f);
            Assert.True(UnityHost.RunUntil(() => !music.isPlaying, 100));
            // A finished fade must not block later playback.
            audio.PlayMusic(lobby);
            Assert.True(music.isPlaying);

            audio.FadeOutMusic(1f);
            UnityHost.RunFrames(2);
            // A new track is started while the earlier fade is still running, and that fade must
            // neither stop nor quiet the new track over the next 100 frames.
            audio.PlayMusic(Resources.Load<AudioClip>("Music/Match"));
            UnityHost.RunFrames(100);
            Assert.True(music.isPlaying);
            Assert.Equal(0.5f, music.volume);
        }

        [Fact]
        public void AmbientLoopKeepsItsScaleOfTheEffectsVolumeWhenThatChanges()
        {
            AudioManager audio = AudioManager.Instance;
            audio.PlayAmbientLoop(Resources.Load<AudioClip>("Sounds/Waterfall"), 0.5f);

            audio.SetGlobalSoundEffectsVolume(0.6f);

            // The loop keeps its 0.5 scale of the effects volume, so raising that volume to 0.6
            // gives 0.3, compared to three decimals.
            Assert.Equal(0.3f, Source(audio, "AmbientAudioSource").volume, 3);
        }

        [Fact]
        public void GlobalVolumesAreSavedAndMuteKeepsThem()
        {
            AudioManager audio = AudioManager.Instance;
            audio.SetGlobalMusicVolume(0.3f);
            audio.SetGlobalSoundEffectsVolume(0.6f);
            // Mute sets the sources to zero; Unmute must restore the global values.
            audio.Mute();
            Assert.Equal(0f, Source(audio, "MusicAudioSource").volume);
            audio.Unmute();

            Assert.Equal(0.3f, Source(audio, "MusicAudioSource").volume);
            Assert.Equal(0.6f, Source(audio, "SoundEffectsAudioSource").volume);
            // The saved keys are read back after Unload, so the fact depends on the volumes being
            // saved and not only set on the sources.
            PlayerPrefs.Unload();
            Assert.Equal(0.3f, PlayerPrefs.GetFloat("MusicVolume"));
            Assert.Equal(0.6f, PlayerPrefs.GetFloat("SoundEffectsVolume"));
        }

        [Fact]
        public void AudioComponentWaitsForItsClipToEndBeforeTheEventPlaysAgain()
        {
            var clip = Resources.Load<AudioClip>("Sounds/Attack");
            // The clip is given a half-second length so its replay wait ends within the frames run
            // below.
            clip.length = 0.5f;
            var list = new AudioComponent.AudioList(Enums.AudioEventType.Attack);
            list.AudioClips.Add(new AudioComponent.CustomAudioClip { AudioClip = clip });
            var go = new GameObject("Snail");
            // The object stays inactive while the Attack list is added, so the component's startup
            // sees the list.
            go.SetActive(false);
            var sounds = go.AddComponent<AudioComponent>();
            sounds.AudioClips.Add(list);
            go.SetActive(true);
            UnityHost.RunFrame();

            Assert.Same(clip, sounds.PlaySound(Enums.AudioEventType.Attack));
            // While the clip is still playing, a second play returns null. An event that has no
            // list also returns null.
            Assert.Null(sounds.PlaySound(Enums.AudioEventType.Attack));
            Assert.Null(sounds.PlaySound(Enums.AudioEventType.Death));
            UnityHost.RunFrames(11);
            // After the clip's length has passed, the same event plays again.
            Assert.Same(clip, sounds.PlaySound(Enums.AudioEventType.Attack));
        }

        [Fact]
        public void SoundSliderSetsTheVolumeOfEachSourceWithinItsAuthoredLevel()
        {
            var slider = Add<Slider>("SoundEffects");
            var setting = slider.gameObject.AddComponent<UIGameSettingSlider>();
            SetField(setting, "_settingKeyName", PlayerPrefConstants.GameSettings.SoundEffectsVolume);
            SetField(setting, "_defaultValue", 1f);
            SetField(setting, "_value", Add<TextMeshProUGUI>("Value"));
            // Init must run after the key, default and value label are set.
            setting.Init();
            // The broadcaster is tied to this slider setting. Each SoundEffectSettingUpdater
            // scales its own source from the volume the source was authored with.
            SetField(slider.gameObject.AddComponent<SoundEffectSettingBroadcaster>(), "_settingSlider", setting);
            var source = Add<AudioSource>("Waterfall");
            source.volume = 0.8f;
            source.gameObject.AddComponent<SoundEffectSettingUpdater>();
            // Two frames let the new components start and register before the slider moves.
            UnityHost.RunFrames(2);

            slider.value = 0.5f;

            // The authored 0.8 is kept as the source's full level, so a slider value of 0.5 gives
            // 0.8 × 0.5 = 0.4.
            Assert.Equal(0.4f, source.volume, 3);
            // Moving the slider marks the setting as unsaved.
            Assert.True(setting.IsDirty);
        }

        [Fact]
        public void CrosshairAndHighQualityFollowTheirSavedSettings()
        {
            var crosshair = Add<UICrosshairSizeController>("Crosshair");
            Add<HighQualityToggleController>("Quality");

            // The crosshair and quality controllers react at once to SaveValue: the crosshair's
            // scale becomes the saved size on every axis, and the toggle selects quality level 3
            // when on and 0 when off.
            PlayerPrefsManager.SaveValue(PlayerPrefConstants.GameSettings.CrosshairSize.ToString(), 1.5f);
            PlayerPrefsManager.SaveValue(PlayerPrefConstants.GameSettings.HighQualityToggle.ToString(), true);
            Assert.Equal(new Vector3(1.5f, 1.5f, 1.5f), crosshair.transform.localScale);
            Assert.Equal(3, QualitySettings.GetQualityLevel());

            PlayerPrefsManager.SaveValue(PlayerPrefConstants.GameSettings.HighQualityToggle.ToString(), false);
            Assert.Equal(0, QualitySettings.GetQualityLevel());
        }

        [Fact]
        public void ToggleSettingSavesItsDefaultAndDiscardingRestoresTheSavedValue()
        {
            var button = Add<Button>("InvertY");
            var toggle = button.gameObject.AddComponent<UIToggleButton>();
            var setting = button.gameObject.AddComponent<UIGameSettingToggle>();
            SetField(setting, "_settingKeyName", PlayerPrefConstants.GameSettings.InvertYAxis);
            SetField(setting, "_defaultValue", true);
            var heard = new List<bool>();
            // The cast picks the bool overload of AddListener, so every value saved under the key
            // is recorded.
            PlayerPrefsManager.AddListener(PlayerPrefConstants.GameSettings.InvertYAxis.ToString(), (System.Action<bool>)heard.Add);

            // With nothing saved, Init shows the default true and leaves the setting clean.
            setting.Init();
            Assert.True(toggle.On);
            Assert.False(setting.IsDirty);
            // A click flips the toggle and marks the setting dirty.
            button.onClick.Invoke();
            Assert.False(toggle.On);
            Assert.True(setting.IsDirty);

            // Restoring from save puts back true and clears the dirty flag.
            setting.SetValueFromSave();

            Assert.True(toggle.On);
            Assert.False(setting.IsDirty);
            // The listener must have heard exactly false and then true over the whole sequence.
            Assert.Equal(new[] { false, true }, heard);
        }

        [Fact]
        public void ResolutionsAreListedLargestFirstAndASavedIndexPastTheListResetsToTheFirst()
        {
            // A saved index of 7 lies past the two resolutions listed, so it must be reset to 0
            // and saved.
            PlayerPrefs.SetInt(PlayerPrefConstants.GameSettings.Resolution.ToString(), 7);
            Screen.SetResolution(800, 600, true);
            var panel = new GameObject("Video");
            UIGameSettingDropdown Dropdown(string name)
            {
                var dropdown = Add<TMP_Dropdown>(name, panel.transform);
                return dropdown.gameObject.AddComponent<UIGameSettingDropdown>();
            }
            UIGameSettingDropdown resolution = Dropdown("Resolution");
            var controller = panel.AddComponent<UIQualitySettingsController>();
            SetField(controller, "_resolutionDropdown", resolution);
            SetField(controller, "_fullScreenDropdown", Dropdown("Fullscreen"));
            SetField(controller, "_qualityDropdown", Dropdown("Quality"));
            // An empty list gives the controller no extra quality fields, so only its three
            // dropdowns take part.
            SetField(controller, "_qualitySettings", new List<UIQualitySettingBase>());

            controller.Init();
            // Subscribing applies the saved choice, here index 0, which is the largest size.
            controller.SubscribeToPlayerPrefs();

            // Options are listed largest first, so index 0 is 1920 by 1080.
            Assert.Equal(new[] { "1920 x 1080", "1280 x 720" }, resolution.DropDown.options.Select(o => o.text));
            Assert.Equal(0, PlayerPrefs.GetInt(PlayerPrefConstants.GameSettings.Resolution.ToString()));
            Assert.Equal(1920, Screen.width);
            Assert.Equal(1080, Screen.height);

            // In a window, choosing the desktop's own size after a smaller one resizes the window.
            PlayerPrefsManager.SaveValue(PlayerPrefConstants.GameSettings.Fullscreen.ToString(), 0);
            // Picking the smaller size first makes the move back to index 0 a real change of size.
            PlayerPrefsManager.SaveValue(PlayerPrefConstants.GameSettings.Resolution.ToString(), 1);
            PlayerPrefsManager.SaveValue(PlayerPrefConstants.GameSettings.Resolution.ToString(), 0);
            Assert.Equal(1920, Screen.width);
            // Saving 0 for fullscreen has left the screen windowed.
            Assert.False(Screen.fullScreen);
        }

        [Fact]
        public void InputActionTogglesItsPanelAndTheHudHidesWhileThePanelIsOpen()
        {
            var hud = Add<HideWhileUIActive>("Hud");
            var panel = Add<KeyToggledUI>("Inventory");
            SetField(panel, "_toggleAction", SkyVuInput.Options.Inventory);
            Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
            // One frame lets both components start and subscribe before any input arrives.
            UnityHost.RunFrame();

            player.SetButton("Inventory", true);
            // Holding the action's button for two frames opens the panel, and the HUD hides while
            // the panel is shown.
            UnityHost.RunFrames(2);
            Assert.True(panel.IsShown);
            Assert.True(SkyVuInput.GetButton(SkyVuInput.Options.Inventory));
            Assert.False(hud.gameObject.activeSelf);

            player.SetButton("Inventory", false);
            UnityHost.RunFrame();
            // Releasing for one frame and then pressing again makes a new press, which closes the
            // panel and brings the HUD back.
            player.SetButton("Inventory", true);
            UnityHost.RunFrame();
            Assert.False(panel.IsShown);
            Assert.True(hud.gameObject.activeSelf);
        }

        [Fact]
        public void TabsShowTheSelectedPageWithItsLabelAndIconColour()
        {
            var manager = Add<UITabManager>("Tabs");
            var label = Add<TextMeshProUGUI>("Label", manager);
            UIIconTabHeader Tab(string name)
            {
                // Each header has its own page, background and icon, all under the manager.
                var header = Add<Button>(name, manager).gameObject.AddComponent<UIIconTabHeader>();
                SetField(header, "_labelText", name);
                SetField(header, "_content", new GameObject(name + "Page"));
                SetField(header, "_background", Add<Image>(name + "Background", header));
                SetField(header, "_icon", Add<Image>(name + "Icon", header));
                return header;
            }
            UIIconTabHeader video = Tab("Video");
            UIIconTabHeader audio = Tab("Audio");
            SetField(manager, "_tabs", new List<UITabHeader> { video, audio });
            SetField(manager, "_label", label);
            // One frame starts the manager, which selects the first tab and shows its label.
            UnityHost.RunFrame();
            Assert.Equal("Video", label.text);

            audio.GetComponent<Button>().onClick.Invoke();

            Assert.Equal("Audio", label.text);
            Assert.True(GameObject.Find("AudioPage").activeSelf);
            // GameObject.Find skips inactive objects, so null here shows the video page was
            // hidden.
            Assert.Null(GameObject.Find("VideoPage"));
            // The selected tab's icon turns white and the other tab's icon turns grey.
            Assert.Equal(Color.white, audio.GetComponentsInChildren<Image>().Single(i => i.name == "AudioIcon").color);
            Assert.Equal(Color.gray, video.GetComponentsInChildren<Image>().Single(i => i.name == "VideoIcon").color);
        }

        [Fact]
        public void PanelFadesOverTimeAndHidesThroughItsCanvasGroup()
        {
            var panel = Add<UIBaseComponentController>("Bubble");
            // The controller object must already carry a CanvasGroup, which is read here to watch
            // its alpha.
            var group = panel.GetComponent<CanvasGroup>();
            group.alpha = 0f;

            panel.StartCoroutine(panel.FadeTo(1f, 0.5f));
            UnityHost.RunFrames(3);
            // A half-second fade must be partway after three frames and finished within ten more.
            Assert.InRange(group.alpha, 0.05f, 0.95f);
            UnityHost.RunFrames(10);
            Assert.Equal(1f, group.alpha);
            // With a zero duration the alpha is set before the coroutine first yields, which
            // StartCoroutine runs straight away, so no frame is needed.
            panel.StartCoroutine(panel.FadeTo(0.2f, 0f));
            Assert.Equal(0.2f, group.alpha);

            panel.HideAndDisableInteractionAndRaycasts();
            Assert.False(panel.gameObject.activeSelf);
            // Hiding also turns off interaction and raycast blocking on the group.
            Assert.False(group.interactable || group.blocksRaycasts);
        }
    }

    public class SharedUiTests : TestWorld
    {
        public override void Dispose()
        {
            foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
            {
                Object.Destroy(go);
            }
            // Running a frame carries out the deferred destroys before base cleanup.
            UnityHost.RunFrame();
            base.Dispose();
        }

        private static Transform Touch(string control)
        {
            // Transform.Find with a plain name searches only direct children, so a control nested
            // any deeper gives null.
            return UITouchControlsManager.Instance.transform.Find(control);
        }

        [Fact]
        public void ControlsPanelOpensTheGamesControlMapperAndClosingItSavesTheMaps()
        {
            // When RunInFreshProgram returns true the fact ends here; the body below runs only
            // when it returns false.
            if (RunInFreshProgram())
            {
                return;
            }
            MatchTests.BootToLobby();
            var restore = new GameObject("RestoreDefaults");
            var panel = new GameObject("Controls");
            // The panel starts inactive so its controller already has the restore button when it
            // is first enabled.
            panel.SetActive(false);
            SetField(panel.AddComponent<InputMapperController>(), "_restoreDefaultsButton", restore);

            panel.SetActive(true);
            Assert.True(Snails.GameManager.Instance.ControlMapper.isOpen);
            // Opening the mapper hides the restore-defaults button.
            Assert.False(restore.activeSelf);
            panel.SetActive(false);

            Assert.False(Snails.GameManager.Instance.ControlMapper.isOpen);
            Assert.True(restore.activeSelf);
            // Closing the mapper saves the keyboard map under a key built from the first player's
            // name.
            Assert.True(PlayerPrefs.HasKey("RewiredSaveData|playerName=" + Rewired.ReInput.players.GetPlayer(0).name + "|dataType=ControllerMap|controllerType=Keyboard"));
        }

        [Fact]
        public void TouchControlsShowTheStatesSetAndTheHubFireButtonFollowsTheLoadout()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            MatchTests.BootToLobby();
            UITouchControlsManager touch = UITouchControlsManager.Instance;

            touch.SetState(UITouchControlsState.Matchmaking);
            Assert.True(Touch("MoveStick").gameObject.activeSelf && Touch("JumpButton").gameObject.activeSelf);
            // Matchmaking shows the move stick and the jump button but not the fire button; Lobby
            // adds the fire button.
            Assert.False(Touch("FireButton").gameObject.activeSelf);
            touch.SetState(UITouchControlsState.Lobby);
            Assert.True(Touch("FireButton").gameObject.activeSelf);

            WeaponProfile weapon = EquipmentManager.Loadout.LobbyWeapon;
            EquipmentManager.Loadout.TryUnset(weapon, true);
            // Removing the lobby weapon hides the fire button at once.
            Assert.False(Touch("FireButton").gameObject.activeSelf);
            touch.SetState(UITouchControlsState.Disabled);
            Assert.False(Touch("MoveStick").gameObject.activeSelf || Touch("JumpButton").gameObject.activeSelf);
            EquipmentManager.Loadout.TrySet(weapon, true);
            // Equipping the weapon again while the controls are disabled must leave fire hidden
            // until the Lobby state returns.
            Assert.False(Touch("FireButton").gameObject.activeSelf);
            touch.SetState(UITouchControlsState.Lobby);
            Assert.True(Touch("FireButton").gameObject.activeSelf);
        }

        [Fact]
        public void EachConfirmPopupRunsTheChosenCallbackAndCloses()
        {
            var chosen = new List<string>();
            void Click(string button)
            {
                Object.FindObjectOfType<UIConfirmMenu>().transform.Find(button).GetComponent<Button>().onClick.Invoke();
                // The frame lets the closed popup be destroyed, so every button is expected to
                // close its popup.
                UnityHost.RunFrame();
                Assert.Null(Object.FindObjectOfType<UIConfirmMenu>());
            }

            UIConfirmMenu.CreateTwoOptionsPopup("Buy?", () => chosen.Add("buy"), () => chosen.Add("keep"));
            // The two-option popup labels its accept button OK; the deny click then runs only the
            // second callback.
            Assert.Equal("OK", Object.FindObjectOfType<UIConfirmMenu>().transform.Find("AcceptButton/Text").GetComponent<TextMeshProUGUI>().text);
            Click("DenyButton");
            UIConfirmMenu.CreateErrorPopup("Failed", () => chosen.Add("error"));
            // The error popup is placed under the popup canvas.
            Assert.Equal("PopupCanvas", Object.FindObjectOfType<UIConfirmMenu>().transform.parent.name);
            Click("AcceptButton");
            GameObject info = UIConfirmMenu.CreateInfoPopup("Saved", () => chosen.Add("info"));
            Assert.Equal("Saved", info.transform.Find("Message").GetComponent<TextMeshProUGUI>().text);
            Click("AcceptButton");
            // The alternate button runs the third callback, labelled Later.
            UIConfirmMenu.CreateThreeOptionsPopup("Leave?", () => chosen.Add("a"), () => chosen.Add("d"), "Save", () => chosen.Add("later"), "Later");
            Click("AlternateButton");

            // Only the clicked callback of each popup ran, which gives this exact order.
            Assert.Equal(new[] { "keep", "error", "info", "later" }, chosen);
        }

        [Fact]
        public void LoadingRingEmptiesThenFillsTheOtherWayRound()
        {
            var image = new GameObject("Ring").AddComponent<Image>();
            image.fillClockwise = false;
            SetField(image.gameObject.AddComponent<UILoadingFiller>(), "_image", image);

            UnityHost.RunUntil(() => image.fillAmount < 0.6f, 100);
            // With counterclockwise fill the amount falls first, and the range allows for the
            // frame step past 0.6.
            Assert.InRange(image.fillAmount, 0.4f, 0.6f);
            UnityHost.RunUntil(() => image.fillClockwise, 100);
            UnityHost.RunFrames(2);
            // After the direction flips to clockwise, the amount is small again two frames later.
            Assert.InRange(image.fillAmount, 0.01f, 0.3f);
            Assert.True(image.fillClockwise);
        }

        [Fact]
        public void QuittingFromTheHubRecordsTheHubExitTheLogOutAndTheGameEnd()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            MatchTests.BootToLobby();
            var button = new GameObject("Quit").AddComponent<Button>();
            button.gameObject.AddComponent<CloseAppButton>();
            DeltaDNA.DDNA analytics = DeltaDNA.DDNA.Instance;
            // Counting the earlier events lets the check look only at those the click adds.
            int before = analytics.RecordedEvents.Count;

            button.onClick.Invoke();
            UnityHost.RunFrame();

            Assert.True(Application.HasQuit);
            // The click records exiting the hub, logging out and the game ending, in that order,
            // with game_end as the hub exit reason, and quits the application.
            Assert.Equal(new[] { "exitedHUB", "loggedOut", "gameEnded" }, analytics.RecordedEvents.Skip(before).Select(e => e.Name));
            Assert.Equal("game_end", analytics.RecordedEvents[before].Parameters["hub_exit_reason"]);
            // Quitting also removes every GameObject.
            Assert.Empty(Object.FindObjectsOfType<GameObject>());
        }

        [Fact]
        public void MasterVolumeSliderSetsTheListenerVolumeWithinZeroToOne()
        {
            var slider = new GameObject("MasterVolume").AddComponent<Slider>();
            slider.maxValue = 2f;
            // The updater is wired to onValueChanged directly, so setting the value calls it at
            // once.
            slider.onValueChanged.AddListener(slider.gameObject.AddComponent<MasterVolumeSettingUpdater>().UpdateVolume);

            slider.value = 0.25f;
            Assert.Equal(0.25f, AudioListener.volume);
            slider.value = 1.5f;
            // The slider goes up to 2, but the listener volume is held to the range 0 to 1, so 1.5
            // gives 1.
            Assert.Equal(1f, AudioListener.volume);
        }
    }

    public class SettingsMenuTests : TestWorld
    {
        /// <summary>
        /// These fields hold the menu parts that BuildMenu creates, so the facts can drive them and
        /// check them.
        /// </summary>
        private GameObject _popup, _panel, _leave;
        private UIGameSettingsManager _manager;
        private Slider _slider;
        private Button _close;
        private TMP_Dropdown _anisotropic;

        public override void Dispose()
        {
            foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
            {
                Object.Destroy(go);
            }
            UnityHost.RunFrame();
            base.Dispose();
        }

        private UIGameSettingDropdown Dropdown(string name, PlayerPrefConstants.GameSettings key, int defaultValue)
        {
            var go = new GameObject(name);
            go.transform.SetParent(_panel.transform, false);
            var setting = go.AddComponent<UIGameSettingDropdown>();
            // _dropdown is assigned directly, while the key and default go through SetField by
            // name.
            setting._dropdown = go.AddComponent<TMP_Dropdown>();
            SetField(setting, "_settingKeyName", key);
            SetField(setting, "_defaultValue", defaultValue);
            return setting;
        }

        /// <summary>The settings menu as its scene holds it: the manager beside its ToggledUI, the controls in a hidden panel.</summary>
        private void BuildMenu()
        {
            var root = new GameObject("Settings");
            // The root stays inactive while everything is wired, so each component starts only at
            // SetActive(true) with its fields in place.
            root.SetActive(false);
            _panel = new GameObject("Panel");
            _panel.transform.SetParent(root.transform, false);
            _popup = new GameObject("ApplyPopup");
            _popup.transform.SetParent(root.transform, false);
            _close = new GameObject("Close").AddComponent<Button>();

            _slider = new GameObject("Crosshair").AddComponent<Slider>();
            _slider.transform.SetParent(_panel.transform, false);
            _slider.minValue = 0.5f;
            _slider.maxValue = 2f;
            var crosshair = _slider.gameObject.AddComponent<UIGameSettingSlider>();
            SetField(crosshair, "_settingKeyName", PlayerPrefConstants.GameSettings.CrosshairSize);
            SetField(crosshair, "_defaultValue", 1f);
            SetField(crosshair, "_value", new GameObject("Value").AddComponent<TextMeshProUGUI>());

            // Quality defaults to level 3 and anisotropic filtering to 1. Resolution defaults to
            // index 0, the largest size, and fullscreen to 1.
            UIGameSettingDropdown quality = Dropdown("Quality", PlayerPrefConstants.GameSettings.QualityLevel, 3);
            UIGameSettingDropdown anisotropic = Dropdown("Anisotropic", PlayerPrefConstants.GameSettings.AnisotropicFiltering, 1);
            _anisotropic = anisotropic.DropDown;
            UIGameSettingDropdown resolution = Dropdown("Resolution", PlayerPrefConstants.GameSettings.Resolution, 0);
            UIGameSettingDropdown fullscreen = Dropdown("Fullscreen", PlayerPrefConstants.GameSettings.Fullscreen, 1);
            var controller = _panel.AddComponent<UIQualitySettingsController>();
            // The anisotropic setting is wired to the controller and also handed to the manager;
            // whether its dropdown can be used follows the chosen quality.
            var anisotropicSetting = anisotropic.gameObject.AddComponent<UIAnisotripicQualitySetting>();
            SetField(anisotropicSetting, "_settingKeyName", PlayerPrefConstants.GameSettings.AnisotropicFiltering);
            SetField(anisotropicSetting, "_dropdown", anisotropic);
            SetField(anisotropicSetting, "_qualitySettingsController", controller);
            SetField(controller, "_resolutionDropdown", resolution);
            SetField(controller, "_fullScreenDropdown", fullscreen);
            SetField(controller, "_qualityDropdown", quality);
            SetField(controller, "_qualitySettings", new List<UIQualitySettingBase> { anisotropicSetting });

            var toggled = root.AddComponent<ToggledUI>();
            SetField(toggled, "_content", _panel);
            _manager = root.AddComponent<UIGameSettingsManager>();
            SetField(_manager, "_closeButtons", new[] { _close });
            SetField(_manager, "_gameSettings", new UIGameSettingController[] { crosshair, quality, anisotropic, resolution, fullscreen });
            _leave = new GameObject("Leave");
            _leave.transform.SetParent(root.transform, false);
            SetField(_manager, "_leaveMatchButton", _leave);
            SetField(_manager, "_quitButton", new GameObject("Quit"));
            SetField(_manager, "_toggledUI", toggled);
            SetField(_manager, "_applyConfirmationPopup", _popup);
            SetField(_manager, "_qualitySettings", new UIQualitySettingBase[] { anisotropicSetting });
            SetField(_manager, "_qualitySettingsController", controller);
            // The panel is hidden so the menu starts closed, and the frame after activation runs
            // every component's startup.
            _panel.SetActive(false);
            root.SetActive(true);
            UnityHost.RunFrame();
        }

        [Fact]
        public void MenuStartSavesEachDefaultAndAppliesTheVideoSettings()
        {
            Screen.SetResolution(800, 600, false);
            // Starting from a small window and quality level 0 shows that building the menu
            // changes both.
            QualitySettings.SetQualityLevel(0);
            var crosshair = new GameObject("Crosshair").AddComponent<UICrosshairSizeController>();

            BuildMenu();

            // With nothing saved, each default is saved and applied: crosshair size 1, quality 3,
            // and the largest resolution in fullscreen.
            Assert.Equal(1f, PlayerPrefs.GetFloat(PlayerPrefConstants.GameSettings.CrosshairSize.ToString()));
            Assert.Equal(Vector3.one, crosshair.transform.localScale);
            Assert.Equal(3, QualitySettings.GetQualityLevel());
            // A preset quality level leaves the anisotropic dropdown locked.
            Assert.False(_anisotropic.interactable);
            Assert.Equal(1920, Screen.width);
            Assert.True(Screen.fullScreen);
        }

        [Fact]
        public void SavedCustomQualityAppliesItsOwnFieldsAtStart()
        {
            // An index equal to the count of named levels lies past the last preset; this is the
            // custom choice, under which the saved anisotropic value is applied and its dropdown
            // unlocked.
            PlayerPrefs.SetInt(PlayerPrefConstants.GameSettings.QualityLevel.ToString(), QualitySettings.names.Length);
            PlayerPrefs.SetInt(PlayerPrefConstants.GameSettings.AnisotropicFiltering.ToString(), (int)AnisotropicFiltering.Disable);
            QualitySettings.SetQualityLevel(5);

            BuildMenu();

            Assert.Equal(AnisotropicFiltering.Disable, QualitySettings.anisotropicFiltering);
            Assert.True(_anisotropic.interactable);
            Assert.Equal(0, _anisotropic.value);
        }

        [Fact]
        public void ClosingWithUnsavedChangesAsksAndDiscardingRestoresTheSavedValueAndCloses()
        {
            BuildMenu();
            _manager.Open();
            // Moving the slider makes the crosshair setting dirty, so closing must show the apply
            // popup and keep the panel open.
            _slider.value = 1.5f;

            _close.onClick.Invoke();
            Assert.True(_popup.activeSelf);
            Assert.True(_panel.activeSelf);
            // Discarding puts back the saved 1, hides the popup and closes the menu.
            _manager.ResetToSaved();

            Assert.Equal(1f, _slider.value);
            Assert.False(_popup.activeSelf);
            Assert.False(_panel.activeSelf);
        }

        [Fact]
        public void SavingFromTheApplyPopupWritesTheChangeForItsListenersAndCloses()
        {
            var crosshair = new GameObject("Crosshair").AddComponent<UICrosshairSizeController>();
            BuildMenu();
            _manager.Open();
            _slider.value = 1.5f;
            _close.onClick.Invoke();

            // Saving writes 1.5, the crosshair listener scales to match at once, and the menu
            // closes.
            _manager.Save();

            Assert.Equal(1.5f, PlayerPrefs.GetFloat(PlayerPrefConstants.GameSettings.CrosshairSize.ToString()));
            Assert.Equal(new Vector3(1.5f, 1.5f, 1.5f), crosshair.transform.localScale);
            Assert.False(_panel.activeSelf);
        }

        [Fact]
        public void LeaveMatchButtonShowsOnlyInAMatchAndLeavingTakesThePlayerBackToTheHub()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            MatchTests.BootToLobby();
            BuildMenu();
            // The manager has to survive the scene changes into the match and back to the lobby.
            Object.DontDestroyOnLoad(_manager.gameObject);
            MatchTests.EnterMatchRoom();
            // In the match room before play begins, the leave button stays hidden.
            Assert.False(_leave.activeSelf);

            MatchTests.PlayMatch(MatchTests.AddRival("Rival"));
            Assert.True(_leave.activeSelf);
            _manager.Open();
            // Leaving closes the menu and returns to the Lobby room.
            _manager.LeaveGame();

            Assert.False(_panel.activeSelf);
            Assert.True(UnityHost.RunUntil(() => MatchTests.Active == "Lobby", 200));
            Assert.Equal("Lobby", PhotonNetwork.room.Name);
            // Exactly one LeaveMatchmaking event must reach the API server, and the leave button
            // must be hidden again.
            Assert.Single(BestHTTP.SocketIO.Server.ApiServer.Received.Where(e => e.EventName == "LeaveMatchmaking"));
            Assert.False(_leave.activeSelf);
        }
    }
}
