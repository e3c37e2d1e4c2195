// Stand-in for Rewired's ReInput: the players and the game's input actions (ids and names as the game's Rewired data names them).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        /// <summary>The game's actions; the index is the action id (SkyVuInput.Options casts to it).</summary>
        internal static readonly string[] ActionNames =
        {
            "Fire", "Toggle1stPerson", "Horizontal", "Vertical", "CameraHorizontal", "CameraVertical", "Submit", "Cancel", "Clear",
            "Zoom", "Jump", "Reload", "Unlock", "Inventory", "Shop", "ReleaseMouse", "EmoteWheel", "ToggleUI"
        };

        private static PlayerHelper s_players;

        public static PlayerHelper players
        {
            get { return s_players ?? (s_players = new PlayerHelper()); }
        }

        /// <summary>Back to a fresh start: nothing held, default maps. Player objects stay the same, so held references stay good.</summary>
        internal static void Initialize()
        {
            foreach (Player player in players.All)
            {
                player.ResetState();
            }
        }

        internal static int ActionId(string actionName)
        {
            int id = System.Array.IndexOf(ActionNames, actionName);
            if (id < 0)
            {
                Debug.LogError("Rewired: The Action \"" + actionName + "\" does not exist.");
            }
            return id;
        }

        public sealed class PlayerHelper
        {
            internal readonly List<Player> All = new List<Player> { new Player(0, "Player0"), new Player(9999999, "SYSTEM") };

            internal PlayerHelper()
            {
            }

            public Player GetPlayer(int playerId)
            {
                Player player = All.FirstOrDefault(p => p.id == playerId);
                if (player == null)
                {
                    Debug.LogError("Rewired: No Player exists with id " + playerId + ".");
                }
                return player;
            }

            public Player GetPlayer(string name)
            {
                Player player = All.FirstOrDefault(p => p.name == name);
                if (player == null)
                {
                    Debug.LogError("Rewired: No Player exists with name \"" + name + "\".");
                }
                return player;
            }
        }
    }
}
