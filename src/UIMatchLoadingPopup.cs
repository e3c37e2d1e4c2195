/*
 * Shows the full-screen match loading popup. ShowLoadingPopup instantiates the prefab once,
 * guarded by a static flag. Awake keeps the popup alive across scene loads, unloads unused assets,
 * shows the map and fills the player plates. DestroyLoadingPopup destroys the instance, and
 * OnDestroy clears the flag so the popup can be shown again.
 */
using DarkTonic.MasterAudio;

using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIMatchLoadingPopup : MonoBehaviour
{
    private const string LOADING_POPUP_PATH = "UIMatchLoadingPopup";

    /// <summary>
    /// Latest instance made by ShowLoadingPopup, read by DestroyLoadingPopup.
    /// </summary>
    protected static UIMatchLoadingPopup _instance = null;

    /// <summary>
    /// True from ShowLoadingPopup until the instance is destroyed; calls made in between create
    /// nothing.
    /// </summary>
    private static bool _popupIsVisible;

    [SerializeField] private List<UIMatchLoadingPlate> _redTeamPlayerPlates;
    [SerializeField] private List<UIMatchLoadingPlate> _blueTeamPlayerPlates;
    [SerializeField] private Image _mapBackground;
    [SerializeField] private TextMeshProUGUI _mapName;
    [SerializeField] private TextMeshProUGUI _modeName;

    public static void ShowLoadingPopup()
    {
        if (!_popupIsVisible)
        {
            _popupIsVisible = true;
            GameObject prefab = SkyVuResources.Instance.Load(LOADING_POPUP_PATH) as GameObject;
            _instance = Instantiate(prefab).GetComponent<UIMatchLoadingPopup>();
        }
    }

    private void Awake()
    {
        // The popup has to survive the level loads it covers, so only DestroyLoadingPopup removes
        // it.
        DontDestroyOnLoad(gameObject);
        Resources.UnloadUnusedAssets();
        SetMatchInfo();
        PopulatePlayerPlates();
    }

    private void PopulatePlayerPlates()
    {
        var team1 = TeamManager.Instance.Teams[0];
        var team2 = TeamManager.Instance.Teams[1];

        Team allyTeam;
        Team opponentTeam;

        if (PhotonNetwork.player.TeamId() == team1.TeamId)
        {
            allyTeam = team1;
            opponentTeam = team2;
        }
        else
        {
            allyTeam = team2;
            opponentTeam = team1;
        }

        // Each teammate takes the first plate, which is then removed from the list. Each list must
        // hold at least as many plates as its team has players, or index 0 is out of range. Allies
        // always go to the blue plates and opponents to the red.
        foreach (var teamMate in allyTeam.Teammates)
        {
            _blueTeamPlayerPlates[0].Populate(teamMate);
            _blueTeamPlayerPlates.RemoveAt(0);
        }

        foreach (var teamMate in opponentTeam.Teammates)
        {
            _redTeamPlayerPlates[0].Populate(teamMate);
            _redTeamPlayerPlates.RemoveAt(0);
        }
    }

    private void SetMatchInfo()
    {
        var currentProps = PhotonNetwork.room.CustomProperties;

        // Without a Level room property, the map background and name keep their prefab values.
        if (currentProps.ContainsKey("Level"))
        {
            string level = (string)currentProps["Level"];
            _mapBackground.sprite = SkyVuResources.Instance.Load<Sprite>(level);

            _mapName.text = Constants.SceneNames.GetSceneFriendlyName(level);
        }
    }

    public static void DestroyLoadingPopup()
    {
        //Prevent the garbage collector from attempting to run after this game object has been destroyed, Prevents crashes
        GC.Collect();

        if (_instance != null)
        {
            Destroy(_instance.gameObject);
        }
    }

    private void OnDestroy()
    {
        _popupIsVisible = false;
    }
}
