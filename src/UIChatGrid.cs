/*
 * Shows chat messages in a fixed pool of message plates made once in Awake. DisplayMessages fills
 * plates from the newest message backwards and then forces an immediate layout rebuild. Only as
 * many of the latest messages as there are plates are shown.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIChatGrid : UIBaseComponentController
{
    [SerializeField]
    private UIChatMessage _chatMessagePrefab = null;

    [SerializeField]
    private LayoutGroup _grid = null;

    /// <summary>
    /// Pool size and the largest number of messages shown at once; 0 creates no plates.
    /// </summary>
    [SerializeField]
    private int _maxChatMessages = 0;

    private RectTransform _gridRectTrans = null;
    private List<UIChatMessage> _chatMessagePool = null;

    private void Awake()
    {
        _chatMessagePool = new List<UIChatMessage>();
        _gridRectTrans = _grid.transform as RectTransform;
        InstantiateMessagePlates();
    }

    private void InstantiateMessagePlates()
    {
        for (int i = 0; i < _maxChatMessages; i++)
        {
            UIChatMessage uiMessage = Instantiate(_chatMessagePrefab);

            _chatMessagePool.Add(uiMessage);
            AddCell(uiMessage.transform);
        }
    }

    private void AddCell(Transform cell)
    {
        cell.SetParent(_grid.transform, false);
        // Each new plate goes first in sibling order, so the first plate created ends up last in
        // the grid.
        cell.SetAsFirstSibling();
    }

    public void DisplayMessages(ChatMessage[] messages)
    {
        // Walks the array from the newest (last) message back, while the pool is walked from plate
        // 0.
        int index = messages.Length - 1;

        for (int i = 0; i < _chatMessagePool.Count; i++)
        {
            // With 3 messages and 5 plates, plates 0 to 2 get messages 2, 1 and 0; indexes -1 and
            // -2 return null from ElementAtOrDefault and those plates are skipped.
            if (messages.ElementAtOrDefault(index) != null)
            {
                _chatMessagePool[i].Populate(messages[index]);
            }

            index--;
        }

        RebuildUI();
    }

    public void RebuildUI()
    {
        // Rebuilds the layout now so new text sizes apply in the same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_gridRectTrans);
    }
}
