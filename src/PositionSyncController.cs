using UnityEngine;

/// <summary>
/// This synchronizes the attached transform's position with the transform assigned in the inspector. The purpose is to allow
/// an object to use its transform for its own purposes without changing the snail's position, and because that object
/// may help determine the position of the object being synced, we are only able to sync the position in the Update flow. 
/// </summary>
/// <remarks>
/// This might better be managed by placing this object in the root position of the hierarchy, since we are reading from
/// an object that will probably have its scale set when it's instantiated.
/// </remarks>
public class PositionSyncController : MonoBehaviour {

    #region Public Properties
    // This transform will be assigned after this component on the instantiated object is instantiated. This means we don't use this transform
    // to read anything during Awake or Start.
    [HideInInspector] public Transform TransformToSync;
    #endregion Public Properties

    // Serialized in inspector
    [SerializeField] private CameraStateController _camera = null;
    [SerializeField] private Vector3 _offset = Vector3.zero;
    [SerializeField] private bool _shouldBeInHeiarchyRoot = true;

#region Monobehavior Functions
    // Use this for initialization
    void Start() {
        // Detached with worldPositionStays false, so local values become world values and the
        // parent's scale no longer applies.
        if(_shouldBeInHeiarchyRoot) {
            transform.SetParent(null, false);
        }
    }

    // Update is called once per frame
    void Update () {
        // While the camera is frozen this object keeps its last position.
        if(TransformToSync == null || _camera.CameraFrozen) {
            return;
        }

        // The offset is in the synced transform's local space, so its rotation and scale apply to
        // it.
        transform.position = TransformToSync.TransformPoint(_offset);
    }
#endregion Monobehavior Functions
}
