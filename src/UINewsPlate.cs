/*
 * News plate that shows the item's message and loads its image. Populate subscribes to
 * RemoteFileManager's static fetch events and requests the file id. Every plate hears every event,
 * so the handlers ignore other ids. Success decodes the bytes into a texture and sprite, failure
 * only hides the loading overlay, and both unsubscribe. OnDestroy unsubscribes again and destroys
 * the texture and sprite this plate made.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class UINewsPlate : MonoBehaviour
{
    [SerializeField] private GameObject _loadingOverlay;
    [SerializeField] private TextMeshProUGUI _messageText;
    [SerializeField] private Image _image;

    private string _fileId;
    private Sprite _sprite;

    public void Populate(TitleNewsData titleNewsData)
    {
        _loadingOverlay.SetActive(true);

        _messageText.text = titleNewsData.Message;
        _fileId = titleNewsData.ImageFileId;
        RemoteFileManager.FileFetched += OnRemoteFileFetched;
        RemoteFileManager.FileFetchFailed += OnRemoteFileFetchFailed;
        RemoteFileManager.FetchFile(_fileId);
    }

    private void OnRemoteFileFetched(string fileId, byte[] data)
    {
        if (fileId != _fileId)
        {
            return;
        }

        RemoteFileManager.FileFetched -= OnRemoteFileFetched;
        RemoteFileManager.FileFetchFailed -= OnRemoteFileFetchFailed;

        // 16 by 16 is only a starting size; LoadImage resizes the texture to the decoded image.
        var texture = new Texture2D(16, 16);
        texture.LoadImage(data);
        texture.Apply();

        var rect = new Rect(0f, 0f, texture.width, texture.height);

        // Covers the whole texture, with a centred pivot at 100 pixels per unit.
        _sprite = Sprite.Create(texture, rect, Vector2.one * 0.5f, 100);
        _image.sprite = _sprite;
        _loadingOverlay.SetActive(false);
    }

    private void OnRemoteFileFetchFailed(string fileId, string error)
    {
        if (fileId != _fileId)
        {
            return;
        }
        RemoteFileManager.FileFetched -= OnRemoteFileFetched;
        RemoteFileManager.FileFetchFailed -= OnRemoteFileFetchFailed;

        // On failure the image keeps its previous sprite.
        _loadingOverlay.SetActive(false);
    }

    private void OnDestroy()
    {
        RemoteFileManager.FileFetched -= OnRemoteFileFetched;
        RemoteFileManager.FileFetchFailed -= OnRemoteFileFetchFailed;
        // Only a sprite made in OnRemoteFileFetched exists here; it and its texture are destroyed
        // explicitly, since runtime-created Unity assets aren't freed with the plate.
        if (_sprite != null)
        {
            Destroy(_sprite.texture);
            Destroy(_sprite);
        }
    }
}
