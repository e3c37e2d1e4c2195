/*
 * Watches public chat for the kill-switch command and, five seconds after seeing it, asks
 * ConfigDataManager to refetch config data. When a fetch succeeds outside the Bootloader scene and
 * the serversUnavailable flag is true, it runs a shutdown. The shutdown removes the game settings
 * UI object, disconnects from Photon and loads the server shutdown scene. Listeners are attached
 * in Start and removed in OnDestroy; the connection and subscription handlers do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utils;
using UnityEngine.SceneManagement;

public class SystemMessageManager : MonoBehaviour
{
    public const string KILL_SWITCH_MESSAGE = "KillSwitchCommand";

    // Channels which should be watched for system messages.
    [SerializeField]
    private string[] _channels;

    void Start()
    {
        SetupListeners();
        // If chat connected before this component started, the handler is called directly, since
        // the event will not fire again for it.
        if(ChatManager.IsConnected)
        {
            OnConnectedToChat();
        }
    }

    void OnDestroy()
    {
        TeardownListeners();
    }

    private void SetupListeners()
    {
        ChatManager.ConnectedToChat += OnConnectedToChat;
        ChatManager.SubscribedToChannel += OnSubscribedToChannel;
        ChatManager.ReceivedPublicMessages += OnReceivedPublicMessages;
        ConfigDataManager.FetchConfigDataSucceeded += OnFetchConfigDataSucceeded;
    }

    private void TeardownListeners()
    {
        ChatManager.ConnectedToChat -= OnConnectedToChat;
        ChatManager.SubscribedToChannel -= OnSubscribedToChannel;
        ChatManager.ReceivedPublicMessages -= OnReceivedPublicMessages;
        ConfigDataManager.FetchConfigDataSucceeded -= OnFetchConfigDataSucceeded;
    }

    private void OnConnectedToChat()
    {
    }

    private void OnSubscribedToChannel(string channel)
    {
    }

    private void OnReceivedPublicMessages(ChatMessage[] messages)
    {
        // Any message in the batch can match, not just the last; each batch containing a match
        // starts one delayed refetch.
        ChatMessage killswitchMessage = messages.FirstOrDefault(message => message.Message == KILL_SWITCH_MESSAGE);

        if (killswitchMessage != null)
        {
            this.StartCoroutine(RefreshConfigDataAfterABit());
        }
    }

    private IEnumerator RefreshConfigDataAfterABit()
    {
        yield return new WaitForSeconds(5); 
        ConfigDataManager.FetchConfigData();
    }

    private void OnFetchConfigDataSucceeded()
    {
        // Do nothing while still in the bootloader
        if (SceneManager.GetActiveScene().name != "Bootloader")
        {   
            // Close app if the flag is set
            if(ConfigDataManager.GetConfigDataBool(Enums.ConfigDataKeys.serversUnavailable))
            {
                // The flag is only read after a successful fetch, so a kill-switch message leads
                // here only if the refetched data has the flag set.
                Shutdown();
            }
        }
    }

    private void Shutdown()
    {
        UIGameSettingsManager _UIGameSettingsManager = FindObjectOfType<UIGameSettingsManager>();
        
        if (_UIGameSettingsManager != null)
        {
            Destroy(_UIGameSettingsManager.gameObject);
        }

        // Photon is disconnected before the scene load starts.
        PhotonConnectionManager.Instance.DisconnectFromPhoton();
        SceneManager.LoadScene(Constants.SceneNames.Scenes.ServerShutdownScene.ToString());
    }
}
