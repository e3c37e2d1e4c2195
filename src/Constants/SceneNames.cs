using System.Collections.Generic;
using System.Linq;

namespace Constants
{
    public static class SceneNames
    {
        public enum Scenes
        {
            Bootloader,
            Lobby,
            Matchmaking,
            ServerShutdownScene,
            KillSwitch
        }

        /// <summary>
        /// The maps of title data mapRotationList, each with its weighted chance.
        /// </summary>
        private static List<MapRotationData> MapRotation
        {
            get
            {
                string json = ConfigDataManager.GetConfigDataString(Enums.ConfigDataKeys.mapRotationList);
                return string.IsNullOrEmpty(json) ? new List<MapRotationData>() : LitJson.JsonMapper.ToObject<List<MapRotationData>>(json);
            }
        }

        /// <summary>
        /// Picks a map scene at random, each by its weighted chance.
        /// </summary>
        public static string GetRandomMap()
        {
            List<MapRotationData> maps = MapRotation;
            int roll = UnityEngine.Random.Range(0, maps.Sum(m => m.WeightedChance));
            foreach (MapRotationData map in maps)
            {
                roll -= map.WeightedChance;
                if (roll < 0)
                {
                    return map.SceneName;
                }
            }
            return maps.Count > 0 ? maps[0].SceneName : string.Empty;
        }

        /// <summary>
        /// The map's display name, or the scene name when the rotation does not list it.
        /// </summary>
        public static string GetSceneFriendlyName(string sceneName)
        {
            MapRotationData map = MapRotation.FirstOrDefault(m => m.SceneName == sceneName);
            return map != null ? map.DisplayName : sceneName;
        }
    }
}
