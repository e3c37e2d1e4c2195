using System;
using UnityEngine;

namespace Snails
{
    /// <summary>
    /// The match's side of the game controller: a match room (any room but the hub's) gets a game
    /// mode, a TimedMatch whose events this hands on, until the room is left; the winner and the
    /// kill event.
    /// </summary>
    public partial class GameManager
    {
        private const string LOBBY_ROOM_PROPERTY = "LobbyRoom";

        [SerializeField]
        private GameObject _matchEntitiesPrefab = null;

        private GameMode _gameMode;

        public event Action<PhotonPlayer> PlayerConnectedToMatch;
        public event Action<float, bool> UpdateGameTime;
        public event Action<DamageInfo> PlayerKilled;
        public event Action OnMatchStarted;

        public GameObject MatchEntitiesPrefab
        {
            get { return _matchEntitiesPrefab; }
        }

        public Enums.TeamNumbers WinningTeam { get; private set; }

        public bool HasGameMode
        {
            get { return _gameMode != null; }
        }

        public GameMode GameMode
        {
            get { return _gameMode; }
        }

        /// <summary>
        /// Starts the match of the room (the master client does, once enough players are in).
        /// </summary>
        public void StartGame()
        {
            _gameMode.StartGame();
        }

        public void RaisePlayerKilled(DamageInfo info)
        {
            PlayerKilled?.Invoke(info);
        }

        private void Start()
        {
            PhotonConnectionManager.Instance.JoinedRoom += OnJoinedRoom;
            PhotonConnectionManager.Instance.LeftRoom += DestroyGameMode;
        }

        private void OnJoinedRoom(Room room)
        {
            if (_gameMode == null && room.CustomProperties[LOBBY_ROOM_PROPERTY] as bool? != true)
            {
                CreateGameMode();
            }
        }

        private void CreateGameMode()
        {
            var modeObject = new GameObject("GameMode");
            modeObject.transform.SetParent(transform);
            _gameMode = modeObject.AddComponent<TimedMatch>();
            _gameMode.MatchLength = ConfigDataManager.GetConfigDataInt(Enums.ConfigDataKeys.roomMatchLength);
            _gameMode.MatchTimeWarningTime = 30f;
            _gameMode.PlayerConnectedToMatch += player => PlayerConnectedToMatch?.Invoke(player);
            _gameMode.UpdateGameTime += (time, warning) => UpdateGameTime?.Invoke(time, warning);
            _gameMode.OnMatchStarted += () => OnMatchStarted?.Invoke();
            _gameMode.OnMatchEnded += winner => WinningTeam = winner;
        }

        private void DestroyGameMode()
        {
            if (_gameMode != null)
            {
                Destroy(_gameMode.gameObject);
                _gameMode = null;
            }
        }
    }
}
