using System;
using UnityEngine;

namespace Snails
{
    /// <summary>
    /// The match's side of the game controller: the game mode (a TimedMatch it creates and whose
    /// events it hands on), the winner and the kill event.
    /// </summary>
    public partial class GameManager
    {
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
        /// Starts the match of the room: the game mode is made when none exists yet.
        /// </summary>
        public void StartGame()
        {
            if (_gameMode == null)
            {
                CreateGameMode();
            }
            _gameMode.StartGame();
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

        public void DestroyGameMode()
        {
            if (_gameMode != null)
            {
                Destroy(_gameMode.gameObject);
                _gameMode = null;
            }
        }

        public void RaisePlayerKilled(DamageInfo info)
        {
            PlayerKilled?.Invoke(info);
        }
    }
}
