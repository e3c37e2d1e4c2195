using UnityEngine;

namespace Snails
{
    /// <summary>
    /// The game's controller, kept across scenes: the client version, the input and pause gates
    /// and the way back to the hub.
    /// </summary>
    public partial class GameManager : Utils.PersistentMonoBehaviourSingleton<GameManager>
    {
        public const int PhotonNetworkGameVersionNumber = 1;

        [SerializeField]
        private Rewired.UI.ControlMapper.ControlMapper _controlMapper = null;

        private Enums.LobbySpawn _lobbySpawn;

        public static string PhotonNetworkGameVersion
        {
            get { return PhotonNetworkGameVersionNumber.ToString(); }
        }

        public static bool AcceptMovementInput { get; set; } = true;

        public static bool IsPaused { get; set; }

        /// <summary>
        /// Where the hub scene spawns the player, as the last LoadLobby asked.
        /// </summary>
        public Enums.LobbySpawn LobbySpawn
        {
            get { return _lobbySpawn; }
        }

        public Rewired.UI.ControlMapper.ControlMapper ControlMapper
        {
            get { return _controlMapper; }
        }

        /// <summary>
        /// Joins the hub room, then loads the hub scene.
        /// </summary>
        public void LoadLobby(Enums.LobbySpawn spawn)
        {
            _lobbySpawn = spawn;
            MatchMakingManager.LoadLobby();
        }

        public void Quit()
        {
            Application.Quit();
        }
    }
}
