// Stand-in for Rewired's UI.ControlMapper.ControlMapper: the remapping screen opens and closes; closing with save stores the maps.
using Rewired.Data;
using UnityEngine;

namespace Rewired.UI.ControlMapper
{
    public class ControlMapper : MonoBehaviour
    {
        public bool isOpen { get; private set; }

        public void Open()
        {
            isOpen = true;
        }

        public void Close(bool save)
        {
            if (!isOpen)
            {
                return;
            }
            isOpen = false;
            if (save)
            {
                UserDataStore_PlayerPrefs store = FindObjectOfType<UserDataStore_PlayerPrefs>();
                if (store != null)
                {
                    store.Save();
                }
            }
        }
    }
}
