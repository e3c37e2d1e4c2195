/*
 * Tests the lobby chat and its neighbours (chat bubbles, emotes, the hacker report popup, the
 * Photon chat listener and social sharing) by building each UI by hand. Objects are made with Ui
 * and their private serialized fields are filled by name through SetField. Several are kept
 * inactive until wired, so their enable-time code sees complete fields. Most tests boot to the
 * lobby first, then act through the controller or its buttons. They check what the open chat grid
 * shows via Lines, what the simulated API socket server received via Published, or what the
 * PlayFab title recorded, while remote players and their RPCs come from PhotonServer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using ExitGames.Client.Photon.Chat;
using PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ChatTests : TestWorld
    {
        /// <summary>
        /// Fixed view ids let PhotonServer.SendRpc address the chat controller built by BuildChat
        /// and the emote broadcaster.
        /// </summary>
        private const int ChatViewId = 900;
        private const int EmoteViewId = 901;

        private UIChatController _chat;
        /// <summary>
        /// Set on each pass of BuildChat's loop, so it ends as _activeChatGrid, the grid that Lines
        /// reads.
        /// </summary>
        private UIChatGrid _grid;

        /// <summary>The game boots to the lobby as a player starts it; the chat joins "general" on the API socket.</summary>
        private static void BootToLobby()
        {
            BootToLobby(() => ChatManager.SubscribedChannels.Contains("general"));
        }

        /// <summary>
        /// Every object starts with a RectTransform, then gets the given components; SetParent with
        /// false keeps its local values instead of its world placement.
        /// </summary>
        private static GameObject Ui(string name, GameObject parent, params Type[] components)
        {
            var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
            if (parent != null)
            {
                go.transform.SetParent(parent.transform, false);
            }
            return go;
        }

        private static T Add<T>(string name, GameObject parent) where T : Component
        {
            return Ui(name, parent, typeof(T)).GetComponent<T>();
        }

        /// <summary>
        /// Each Button is a child named after its field and is stored in that field of target, so
        /// Part can find it again and the dictionary lets a test click it by field name.
        /// </summary>
        private static Dictionary<string, Button> Buttons(Component target, params string[] fields)
        {
            Dictionary<string, Button> buttons = fields.ToDictionary(f => f, f => Add<Button>(f, target.gameObject));
            foreach (var pair in buttons)
            {
                SetField(target, pair.Key, pair.Value);
            }
            return buttons;
        }

        /// <summary>
        /// Transform.Find looks among direct children, which works because every part here is a
        /// child named after its field.
        /// </summary>
        private static T Part<T>(Component owner, string field)
        {
            return owner.transform.Find(field).GetComponent<T>();
        }

        /// <summary>The landscape panel under the canvas; its parts are children named after their fields.</summary>
        private static UILandscapeChat LandscapePanel(GameObject canvas, UIChatController chat)
        {
            var panelObject = Ui("LandscapeChat", canvas);
            // The panel stays inactive while its fields are set, so its Awake and OnEnable run
            // only once it is activated below with every part in place.
            panelObject.SetActive(false);
            var panel = panelObject.AddComponent<UILandscapeChat>();
            SetField(panel, "_chatController", chat);
            SetField(panel, "_textInput", Add<TMP_InputField>("_textInput", panelObject));
            foreach (string field in new[] { "_inputContainer", "_rectContainer", "_chatContent" })
            {
                GameObject part = Ui(field, panelObject);
                // _inputContainer is stored as the GameObject itself, the other two as their
                // Transforms.
                SetField(panel, field, field == "_inputContainer" ? (object)part : part.transform);
            }
            Buttons(panel, "_openChatButton", "_closeChatButton", "_greyoutCloseButton", "_inputButton", "_submitButton");
            panelObject.SetActive(true);
            return panel;
        }

        /// <summary>The chat as the lobby scene holds it: the controller with its view and two grids of plates.</summary>
        private GameObject BuildChat()
        {
            var canvas = Ui("Canvas", null, typeof(Canvas));
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(800, 600);
            var prefabs = new GameObject("Prefabs");
            // Inactive, so the template plate never starts itself; the grids are only given it as
            // _chatMessagePrefab.
            prefabs.SetActive(false);
            UIChatMessage plate = Add<TextMeshProUGUI>("ChatMessage", prefabs).gameObject.AddComponent<UIChatMessage>();
            SetField(plate, "_messageText", plate.GetComponent<TextMeshProUGUI>());
            // The highlight colour is green, which is why the tests expect the local sender's name
            // in Color.green.
            SetField(plate, "_highlightColor", Color.green);
            // The sender font, whose name UserLine writes into its font tag.
            SetField(plate, "_senderFont", Resources.Load<TMP_FontAsset>("Fonts/LiberationSans SDF"));

            var chatObject = Ui("Chat", canvas);
            chatObject.SetActive(false);
            _chat = chatObject.AddComponent<UIChatController>();
            // Both grids are built alike, each inactive while wired, with room for 10 plates.
            foreach (string field in new[] { "_inactiveChatGrid", "_activeChatGrid" })
            {
                var gridObject = Ui(field, chatObject);
                gridObject.SetActive(false);
                var grid = gridObject.AddComponent<UIChatGrid>();
                SetField(grid, "_chatMessagePrefab", plate);
                SetField(grid, "_grid", Add<VerticalLayoutGroup>("Content", gridObject));
                SetField(grid, "_maxChatMessages", 10);
                gridObject.SetActive(true);
                SetField(_chat, field, grid);
                _grid = grid;
            }
            var view = chatObject.AddComponent<PhotonView>();
            // ChatViewId is the id that the system-message RPCs in OnlyAnAdminsSystemLineIsShown
            // are sent to.
            view.viewID = ChatViewId;
            SetField(_chat, "_photonView", view);
            chatObject.SetActive(true);
            // One frame runs after activation, so the new components have started before a test
            // uses them.
            UnityHost.RunFrame();
            return canvas;
        }

        /// <summary>The lines the open chat shows, oldest first.</summary>
        private List<string> Lines()
        {
            // Inactive plates are left out, so only lines on show are returned.
            return _grid.GetComponentsInChildren<UIChatMessage>().Where(m => m.gameObject.activeSelf)
                .Select(m => m.GetComponent<TextMeshProUGUI>().text).ToList();
        }

        private static string UserLine(string sender, Color color, string text)
        {
            // The expected text of a user's line: the sender and a colon, set in the sender font
            // and the colour's hex, then a space and the text.
            return string.Format("<font=\"LiberationSans SDF\"><#{0}>{1}:</color></font> {2}", color.ToHexString(), sender, text);
        }

        private static int Published()
        {
            // Counts lines that actually left the client: the PublishMessage events the simulated
            // API server has received.
            return BestHTTP.SocketIO.Server.ApiServer.Received.Count(e => e.EventName == "PublishMessage");
        }

        [Fact]
        public void LinesAreSentThroughTheLandscapePanelAndShownWithTheirSenders()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // The local device's account blocks troll: its private read-only chatBlockList holds a
            // JSON array with troll's PlayFab id.
            PlayFabTitle.Account me = PlayFabTitle.AddAccount(SystemInfo.deviceUniqueIdentifier, "Sam");
            PlayFabTitle.Account troll = PlayFabTitle.AddAccount("troll", "Troll");
            me.SetReadOnlyData("chatBlockList", "[\"" + troll.PlayFabId + "\"]", PlayFab.ClientModels.UserDataPermission.Private);
            BootToLobby();
            UILandscapeChat panel = LandscapePanel(BuildChat(), _chat);
            var input = Part<TMP_InputField>(panel, "_textInput");
            UnityHost.RunFrame();

            // Surrounding spaces, rich-text tags and two characters outside ASCII go in; the shown
            // line is "hllo there", so the text is trimmed and stripped of tags and of those
            // characters before it is sent.
            input.text = "  h\u00e9llo <b>there</b>\u263a ";
            Part<Button>(panel, "_submitButton").onClick.Invoke();
            // The input is cleared at once on submit, before any frame runs.
            Assert.Equal("", input.text);
            UnityHost.RunFrames(3);
            // The blocked sender's line is dropped; the next one, in general, is shown in yellow
            // with its tags stripped; the trade line is not shown, as only general was joined.
            BestHTTP.SocketIO.Server.ApiServer.PublishMessage("general", new ChatMessage("ignored", "Troll", "general", troll.PlayFabId, 7, false, false));
            BestHTTP.SocketIO.Server.ApiServer.PublishMessage("general", new ChatMessage("<color=\"red\">hi</color> <size=9>all", "Mod", "general", "MODID", 8, false, true));
            BestHTTP.SocketIO.Server.ApiServer.PublishMessage("trade", new ChatMessage("elsewhere", "Mod", "trade", "MODID", 8, false, true));
            UnityHost.RunFrames(5);

            // Besides the two status lines, only the local line and the general line from Mod are
            // shown.
            Assert.Equal(new[]
            {
                "Connected to chat server",
                "Connected to channel general",
                UserLine("Sam", Color.green, "hllo there"),
                UserLine("Mod", Color.yellow, "hi all")
            }, Lines());
        }

        [Fact]
        public void EmptyLinesAreIgnoredAndAThirdLineWithinNineSecondsIsRefused()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            BuildChat();
            int shown = Lines().Count;

            // The blank line is dropped without using up the allowance; "one" and "two" are
            // published and "three" is refused.
            _chat.TrySendMessage("   ");
            _chat.TrySendMessage("one");
            _chat.TrySendMessage("two");
            _chat.TrySendMessage("three");
            UnityHost.RunFrames(3);

            Assert.Equal(2, Published());
            // The refusal notice comes first among the three new lines, ahead of the lines for the
            // two sent messages.
            Assert.Equal("Please slow down (10 sec cooldown)", Lines()[shown]);
            Assert.Equal(shown + 3, Lines().Count);
            // Two hundred frames are enough to pass the cooldown, so "four" goes out.
            UnityHost.RunFrames(200);
            _chat.TrySendMessage("four");
            UnityHost.RunFrames(3);
            Assert.Equal(3, Published());
        }

        [Fact]
        public void ABannedUserCannotSend()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // A private read-only chatBanExpiration a day ahead, in round-trip "o" format, marks
            // the local user as banned.
            PlayFabTitle.AddAccount(SystemInfo.deviceUniqueIdentifier)
                .SetReadOnlyData("chatBanExpiration", DateTime.UtcNow.AddDays(1).ToString("o"), PlayFab.ClientModels.UserDataPermission.Private);
            BootToLobby();
            BuildChat();
            int shown = Lines().Count;

            _chat.TrySendMessage("let me talk");
            UnityHost.RunFrames(3);

            Assert.True(ChatManager.UserIsBanned);
            Assert.Equal(0, Published());
            // Nothing is published and nothing is added to the grid, not even a notice.
            Assert.Equal(shown, Lines().Count);
        }

        [Fact]
        public void OnlyAnAdminsSystemLineIsShown()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // The local account is an admin; the remote account is explicitly marked "false".
            PlayFabTitle.AddAccount(SystemInfo.deviceUniqueIdentifier).SetReadOnlyData("isAdmin", "true");
            PlayFabTitle.Account mallory = PlayFabTitle.AddAccount("mallory", "Mallory");
            mallory.SetReadOnlyData("isAdmin", "false");
            BootToLobby();
            BuildChat();
            PhotonPlayer remote = PhotonServer.AddPlayer("Mallory", userId: mallory.PlayFabId);
            UnityHost.RunFrame();
            int shown = Lines().Count;

            // A system line from a player whose account is not an admin shows nothing.
            PhotonServer.SendRpc(remote, ChatViewId, "SendSystemMessageRPC", "Free gems at evil.example", mallory.PlayFabId);
            UnityHost.RunFrames(5);
            Assert.Equal(shown, Lines().Count);

            // From an admin, the [SYS] prefix makes a local system line: it is shown without the
            // prefix, in yellow, and is not published.
            _chat.TrySendMessage("[SYS]Servers restart in 5 minutes");
            UnityHost.RunFrames(5);
            Assert.Equal("Servers restart in 5 minutes", Lines().Last());
            Assert.Equal(Color.yellow, _grid.GetComponentsInChildren<UIChatMessage>().Last().GetComponent<TextMeshProUGUI>().color);
            Assert.Equal(0, Published());

            PlayFabTitle.Account ada = PlayFabTitle.AddAccount("ada", "Ada");
            ada.SetReadOnlyData("isAdmin", "true");
            // A remote player whose account is an admin gets its system line shown.
            PhotonServer.SendRpc(PhotonServer.AddPlayer("Ada", userId: ada.PlayFabId), ChatViewId, "SendSystemMessageRPC", "Ada's line", ada.PlayFabId);
            UnityHost.RunFrames(5);
            Assert.Equal("Ada's line", Lines().Last());
        }

        [Fact]
        public void TheLandscapePanelSlidesOpenHoldsMovementAndClosesForAnotherPanel()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // At 1/60 per frame, each 40-frame wait below lasts two thirds of a second.
            UnityHost.FrameStep = 1 / 60f;
            var canvas = Ui("Canvas", null, typeof(Canvas));
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(800, 600);
            // A panel-only test: there is no boot, and the controller has no view or grids.
            var chat = Ui("Chat", canvas).AddComponent<UIChatController>();
            UILandscapeChat panel = LandscapePanel(canvas, chat);
            var buttons = new[] { "_openChatButton", "_greyoutCloseButton" }.ToDictionary(f => f, f => Part<Button>(panel, f));
            var container = Part<RectTransform>(panel, "_rectContainer");
            var content = Part<RectTransform>(panel, "_chatContent");
            // The content is scrolled, so the close can be seen to reset it to 0.
            content.anchoredPosition = new Vector2(0, 120);
            var menu = Ui("Menu", canvas).AddComponent<ToggledUI>();
            // A cursor-unlocking ToggledUI stands for the other panel that takes over from the
            // chat.
            SetField(menu, "_unlocksCursor", true);
            UnityHost.RunFrame();

            buttons["_openChatButton"].onClick.Invoke();
            Assert.False(Snails.GameManager.AcceptMovementInput);
            Assert.True(chat.ChatOpened);
            Assert.False(buttons["_openChatButton"].gameObject.activeSelf);
            UnityHost.RunFrames(40);
            // When open, the container fills the 600-high canvas to between 570 and 575; when
            // closed it drops to between 49 and 54.
            Assert.InRange(container.sizeDelta.y, 570f, 575f);

            buttons["_greyoutCloseButton"].onClick.Invoke();
            UnityHost.RunFrames(40);
            Assert.InRange(container.sizeDelta.y, 49f, 54f);
            Assert.True(Snails.GameManager.AcceptMovementInput);
            Assert.Equal(0f, content.anchoredPosition.y);

            buttons["_openChatButton"].onClick.Invoke();
            // Showing the menu closes the chat, and movement input stays held while the menu is
            // up.
            menu.Show();
            Assert.False(chat.ChatOpened);
            Assert.False(Snails.GameManager.AcceptMovementInput);
        }

        [Fact]
        public void AChatBubbleShowsItsOwnersLineThenFadesOut()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            BuildChat();
            var snail = new GameObject("Snail");
            var view = snail.AddComponent<PhotonView>();
            // Photon view ids are the owner's player id times 1000 plus a number, so this view
            // belongs to the local player and the bubble shows the local player's lines.
            view.viewID = PhotonNetwork.player.ID * 1000 + 1;
            var bubbleObject = Ui("Bubble", snail);
            var bubble = bubbleObject.AddComponent<UIChatBubble>();
            SetField(bubble, "_chatMessage", Add<TextMeshProUGUI>("Text", bubbleObject));
            SetField(bubble, "_chatContainer", Ui("ChatContainer", bubbleObject));
            SetField(bubble, "_emoteImage", Add<Image>("Emote", bubbleObject));
            SetField(bubble, "_emoteContainer", Ui("EmoteContainer", bubbleObject));
            bubble.Init(view);
            var group = bubble.GetComponent<CanvasGroup>();
            UnityHost.RunFrame();
            // The bubble stays hidden until its owner says something.
            Assert.Equal(0f, group.alpha);

            _chat.TrySendMessage("over here");
            // The bubble fades in to 0.75, is still at 0.75 fifty frames later, and then fades
            // out.
            Assert.True(UnityHost.RunUntil(() => group.alpha >= 0.75f, 100));
            Assert.Equal("over here", bubble.GetComponentInChildren<TextMeshProUGUI>().text);
            UnityHost.RunFrames(50);
            Assert.Equal(0.75f, group.alpha);
            Assert.True(UnityHost.RunUntil(() => group.alpha < 0.75f, 100));

            // A line sent while the bubble fades brings it back to 0.75 with the new text, before
            // it fades to 0.
            _chat.TrySendMessage("still here");
            UnityHost.RunFrames(30);
            Assert.Equal("still here", bubble.GetComponentInChildren<TextMeshProUGUI>().text);
            Assert.Equal(0.75f, group.alpha);
            Assert.True(UnityHost.RunUntil(() => group.alpha == 0f, 100));
        }

        [Fact]
        public void EmotesGoToTheRoomAndShowOverTheSendersSnail()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BootToLobby();
            var broadcasterObject = new GameObject("EmoteBroadcaster");
            // Inactive while its view id and emote list are set.
            broadcasterObject.SetActive(false);
            broadcasterObject.AddComponent<PhotonView>().viewID = EmoteViewId;
            SetField(broadcasterObject.AddComponent<EmoteBroadcaster>(), "_emoteList", Resources.Load<EmoticonList>("EmoticonList"));
            broadcasterObject.SetActive(true);
            PhotonPlayer remote = PhotonServer.AddPlayer("Mallory");
            UnityHost.RunFrame();

            // Each snail carries an EmoteBubble and a ChatEmoteBubble, both on a view owned by
            // owner, set to full alpha with a display time of 1 and a fade time of 0.2.
            EmoteBubble Snail(PhotonPlayer owner, out ChatEmoteBubble chatEmote)
            {
                var snail = new GameObject("Snail " + owner.NickName);
                snail.AddComponent<PhotonView>().viewID = owner.ID * 1000 + 1;
                var bubble = Ui("EmoteBubble", snail).AddComponent<EmoteBubble>();
                SetField(bubble, "_photonView", snail.GetComponent<PhotonView>());
                SetField(bubble, "_emoteImage", Add<Image>("Image", bubble.gameObject));
                SetField(bubble, "_maxAlpha", 1f);
                SetField(bubble, "_displayTime", 1f);
                SetField(bubble, "_fadeTime", 0.2f);
                var chatObject = Ui("ChatEmoteBubble", snail);
                chatObject.SetActive(false);
                chatEmote = chatObject.AddComponent<ChatEmoteBubble>();
                SetField(chatEmote, "_photonView", snail.GetComponent<PhotonView>());
                SetField(chatEmote, "_chatContainer", Ui("Chat", chatObject));
                SetField(chatEmote, "_chatMessage", Add<TextMeshProUGUI>("Text", chatObject));
                SetField(chatEmote, "_emoteContainer", Ui("Emote", chatObject));
                SetField(chatEmote, "_emoteImage", Add<Image>("Image", chatObject));
                SetField(chatEmote, "_maxAlpha", 1f);
                SetField(chatEmote, "_displayTime", 1f);
                SetField(chatEmote, "_fadeTime", 0.2f);
                SetField(chatEmote, "_layoutRoot", (RectTransform)chatObject.transform);
                chatObject.SetActive(true);
                return bubble;
            }
            EmoteBubble mine = Snail(PhotonNetwork.player, out ChatEmoteBubble myChatEmote);
            EmoteBubble theirs = Snail(remote, out ChatEmoteBubble theirChatEmote);
            var emotes = new List<string>();
            EmoteBroadcaster.EmoteTriggered += (data, sender) => emotes.Add(sender.NickName + ":" + data.sprite.name);
            UnityHost.RunFrame();

            EmoteBroadcaster.BroadcastEmote(Constants.Emote.Death);
            // The remote player's emote arrives as the broadcaster's RPC, with the sender as its
            // first argument.
            PhotonServer.SendRpc(remote, EmoteViewId, "RpcTriggerEmote", remote, Constants.Emote.Bleh);
            UnityHost.RunFrames(3);
            Assert.Equal(new[] { PhotonNetwork.player.NickName + ":Death", "Mallory:Bleh" }, emotes);
            // The local player's emote shows in its ChatEmoteBubble and the remote player's in its
            // EmoteBubble, while the local EmoteBubble gets no sprite.
            Assert.Equal("Death", myChatEmote.GetComponentsInChildren<Image>().Single().sprite.name);
            Assert.Equal("Bleh", theirs.GetComponentInChildren<Image>().sprite.name);
            Assert.Null(mine.GetComponentInChildren<Image>().sprite);

            var theirAlpha = theirs.GetComponent<CanvasGroup>();
            // The remote bubble reaches full alpha, then fades to 0; by then the local
            // ChatEmoteBubble is at 0 as well.
            Assert.True(UnityHost.RunUntil(() => theirAlpha.alpha == 1f, 20));
            Assert.True(UnityHost.RunUntil(() => theirAlpha.alpha == 0f, 40));
            Assert.Equal(0f, myChatEmote.GetComponent<CanvasGroup>().alpha);
        }

        [Fact]
        public void AHackerReportGoesToTheTitleWithTheChosenPlayer()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            PlayFabTitle.AddAccount(SystemInfo.deviceUniqueIdentifier, "Sam");
            PlayFabTitle.Account mallory = PlayFabTitle.AddAccount("mallory", "Mallory");
            BootToLobby();
            PhotonServer.AddPlayer("Mallory");
            UnityHost.RunFrame();
            var root = Ui("HackerReport", null);
            root.SetActive(false);
            var popup = root.AddComponent<UIHackerReportPopup>();
            var buttons = Buttons(popup, "_openPopupButton", "_cancelButton", "_sendButton", "_closeConfirmationButton");
            var description = Add<InputField>("Description", root);
            // The placeholder is where an empty send is reported.
            var placeholder = Add<Text>("Placeholder", description.gameObject);
            description.placeholder = placeholder;
            var otherName = Add<InputField>("OtherName", root);
            var dropdown = Add<TMP_Dropdown>("Players", root);
            var display = Ui("Popup", root);
            var confirmation = Ui("Confirmation", root);
            display.SetActive(false);
            confirmation.SetActive(false);
            SetField(popup, "_descInputField", description);
            SetField(popup, "_otherNameInputField", otherName);
            SetField(popup, "_dropDownList", dropdown);
            SetField(popup, "_popupDisplay", display);
            SetField(popup, "_confirmationDisplay", confirmation);
            SetField(popup, "_sendingOverlay", Ui("Sending", root));
            root.SetActive(true);

            buttons["_openPopupButton"].onClick.Invoke();
            Assert.True(display.activeSelf);
            // The list holds the other player in the room, then Other, and the free-text name
            // field starts hidden.
            Assert.Equal(new[] { "Mallory", "Other" }, dropdown.options.Select(o => o.text));
            Assert.False(otherName.gameObject.activeSelf);
            // An empty description sends nothing and puts a prompt in the placeholder.
            buttons["_sendButton"].onClick.Invoke();
            Assert.Equal("Please enter a description of the hack or exploit", placeholder.text);

            description.text = "flies through walls";
            buttons["_sendButton"].onClick.Invoke();
            Assert.True(UnityHost.RunUntil(() => confirmation.activeSelf, 50));
            // Exactly one report reaches the title, for the remote player's account, with the
            // description among its parameters; the description field is then cleared.
            PlayFabTitle.HackerReport report = PlayFabTitle.HackerReports.Single();
            Assert.Equal(mallory.PlayFabId, report.ReportedPlayFabId);
            Assert.Contains("flies through walls", report.Parameters);
            Assert.Equal("", description.text);
            // Closing the confirmation also hides the popup display.
            buttons["_closeConfirmationButton"].onClick.Invoke();
            Assert.False(display.activeSelf);
        }

        [Fact]
        public void PhotonChatListenerRelaysTheClientsCallbacks()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // ChatMessage is registered as a Photon custom type, so it can be sent through the
            // client as both published and private messages.
            ExitGames.Client.Photon.PhotonPeer.RegisterType(typeof(ChatMessage), 67, ChatMessage.Serialize, ChatMessage.Deserialize);
            var listener = new PhotonChatListener();
            var heard = new List<string>();
            listener.ConnectedToPhotonChat += () => heard.Add("connected");
            listener.ChatStateUpdated += state => heard.Add(state.ToString());
            listener.SubscribedToChannels += (channels, results) => heard.Add("subscribed " + channels.Single() + " " + results.Single());
            listener.ReceivedPublicMessages += messages => heard.Add(messages.Single().Sender + ": " + messages.Single().Message);
            listener.ReceivedPrivateMessage += message => heard.Add("private " + message.Message);
            listener.DisconnectedFromPhotonChat += () => heard.Add("disconnected");
            var client = new ChatClient(listener);

            client.Connect("app", "1", new ExitGames.Client.Photon.Chat.AuthenticationValues("sam"));
            // Each Service call after a frame delivers the callbacks queued by the calls before
            // it.
            UnityHost.RunFrame();
            client.Service();
            client.Subscribe(new[] { "general" }, 0);
            client.PublishMessage("general", new ChatMessage("hi", "Sam", "general", "SAMID", 1, false, false));
            client.SendPrivateMessage("sam", new ChatMessage("psst", "Sam", "", "SAMID", 1, false, false));
            UnityHost.RunFrame();
            client.Service();
            client.Disconnect();
            UnityHost.RunFrame();
            client.Service();

            // The transitional connecting and disconnecting states are filtered out, so the check
            // holds whether or not they are reported.
            Assert.Equal(new[] { "ConnectedToFrontEnd", "connected", "subscribed general True", "Sam: hi", "private psst", "Disconnected", "disconnected" },
                heard.Where(h => h != "ConnectingToFrontEnd" && h != "Disconnecting"));
        }

        [Fact]
        public void SocialLoginEndsLoadedAndTheInviteButtonSharesItsText()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            Chimera.Unity.KoSocialManager social = Chimera.Unity.KoSocialManager.GetOrConstruct();
            var context = new Chimera.Core.LoadModuleContext(social);
            // LoadModule is a coroutine run on the manager; two frames let it finish and mark the
            // context successful.
            social.StartCoroutine(social.LoadModule(context));
            UnityHost.RunFrames(2);
            Assert.True(context.isSuccessful);
            Assert.True(social.isLoaded);
            // No user id is set after the load.
            Assert.Null(Chimera.Unity.KoSocialManager.userID);

            var invite = new GameObject("Invite", typeof(Button), typeof(UIInviteFriendsButton));
            // Clicking the invite button shares text that starts with the invite line, which
            // NativeShare records as LastSharedText.
            invite.GetComponent<Button>().onClick.Invoke();
            Assert.StartsWith("Join me in @ExampleGame!", NativeShare.LastSharedText);
            social.Dispose();
        }
    }
}
