// Stand-in for Rewired's UserDataStore_PlayerPrefs: saves and loads every player's controller maps in PlayerPrefs.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Rewired.Data
{
    /// <summary>
    /// This stub stores only controller maps, as one JSON string per player and controller type.
    /// Rewired's store writes maps as XML and also saves calibration and input behavior data.
    /// </summary>
    public class UserDataStore_PlayerPrefs : MonoBehaviour
    {
        [SerializeField]
        private string _playerPrefsKeyPrefix = "RewiredSaveData";

        private void Start()
        {
            Load();
        }

        /// <summary>One key per player and controller type: "RewiredSaveData|playerName=Player0|dataType=ControllerMap|controllerType=Keyboard".</summary>
        private string GetKey(Player player, ControllerType controllerType)
        {
            return _playerPrefsKeyPrefix + "|playerName=" + player.name + "|dataType=ControllerMap|controllerType=" + controllerType;
        }

        public void Save()
        {
            foreach (Player player in ReInput.players.All)
            {
                foreach (ControllerType type in player.controllers.maps.Types)
                {
                    PlayerPrefs.SetString(GetKey(player, type), JsonConvert.SerializeObject(player.controllers.maps.Get(type)));
                }
            }
            PlayerPrefs.Save();
        }

        public void Load()
        {
            foreach (Player player in ReInput.players.All)
            {
                foreach (ControllerType type in ControllerMaps.DefaultTypes)
                {
                    string key = GetKey(player, type);
                    if (PlayerPrefs.HasKey(key))
                    {
                        player.controllers.maps.Set(type, JsonConvert.DeserializeObject<List<ActionElementMap>>(PlayerPrefs.GetString(key)));
                    }
                }
            }
        }
    }
}
