/*
 * Keeps a world space nameplate above a player, with name and chat bubble, and hides it through
 * the canvas group when the point lies outside the camera's view cone. Init must run before the
 * first Update, since every field used there is set by it. Depth is updated only while the plate
 * is visible.
 */
using TMPro;
using UnityEngine;

public class UILobbyPlayerInfo : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _playerName;
    [SerializeField] private UIChatBubble _chatBubble;
    [SerializeField] private CanvasGroup _canvasGroup;
    [SerializeField] private float _infoOffset = 0.35f;
    [SerializeField] private float _screenPresenceMargin = 5;

    private Transform _playerTransfrom;
    private PhotonView _playerPhotonView;
    private Renderer _renderer;

    public float Depth { get; private set; }

    public void Init(Transform playerTransform, PhotonView playerPhotonView)
    {
        _playerTransfrom = playerTransform;
        _playerPhotonView = playerPhotonView;
        // Renderer is found among the player's children.
        _renderer = _playerPhotonView.GetComponentInChildren<Renderer>();
        _chatBubble.Init(_playerPhotonView);
        SetupName();
    }

    private void SetupName()
    {        
        if (_playerPhotonView.isMine)
        {
            // The local player's plate shows no name.
            _playerName.text = string.Empty;
        }
        else
        {
            _playerName.text = _playerPhotonView.owner.NickName;
        }
    }

    private void Update()
    {
        UpdatePosition();
    }

    private void UpdatePosition()
    {
        // Anchor point is _infoOffset units above the player, 0.35 by default.
        Vector3 nameplatePosition = new Vector3(
            _playerTransfrom.position.x,
            _playerTransfrom.position.y + _infoOffset, 
            _playerTransfrom.position.z);

        Vector3 actualPosition = nameplatePosition;
        

        if (PointIsVisible(nameplatePosition))
        {
            _canvasGroup.alpha = 1;

            // The local plate eases toward the point at 5 times deltaTime per frame, while remote
            // plates snap to it.
            if (_playerPhotonView.isMine)
            {
                transform.position = Vector3.Lerp(
                    transform.position,
                    new Vector3(actualPosition.x, actualPosition.y, actualPosition.z),
                    Time.deltaTime * 5f);
            }
            else
            {
                transform.position = new Vector3(
                    actualPosition.x, 
                    actualPosition.y, 
                    actualPosition.z);
            }
                
            float distanceCameraToTarget = (nameplatePosition - Camera.main.transform.position).magnitude;
            // Negated, so nearer plates get a larger Depth; for example a plate 4 units away gets
            // -4.
            Depth = -distanceCameraToTarget;
        }
        else
        {
            _canvasGroup.alpha = 0;
        }
    }

    bool PointIsVisible(Vector3 worldPos)
    {
        Vector3 cameraForward = Camera.main.transform.forward;
        Vector3 cameraToComponentNormalised = (worldPos - Camera.main.transform.position).normalized;
        // Visible when the angle from camera forward is within fieldOfView plus the margin, for
        // example 60 plus 5 gives 65 degrees.
        return Vector3.Angle(cameraForward, cameraToComponentNormalised) <= (Camera.main.fieldOfView + _screenPresenceMargin);
    }

    private void HideIfNotVisible()
    {
        if (_renderer.isVisible)
        {
            _canvasGroup.alpha = 1;
        }
        else
        {
            _canvasGroup.alpha = 0;
        }
    }
}
