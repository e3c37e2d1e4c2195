/*
 * Lets the player edit a cloned preview of the equipped loadout, and commits it when the equipment
 * UI is hidden. The preview model, the equipment list selection and the class icon and name all
 * work from the clone. Changes made to the real loadout elsewhere are copied into the clone.
 * Hiding the key-toggled UI writes the preview back into the real loadout, pushes it to the Photon
 * player properties and saves it. The list is filled at once if the inventory is already loaded,
 * or else when the inventory fetch succeeds.
 */
using System.Collections;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIEquipmentManager : MonoBehaviour
{
    [SerializeField]
    private KeyToggledUI _keyToggledUI;
    [SerializeField]
    private UIEquipmentList _equipmentList;
    [SerializeField]
    private PreviewEquipmentController _preview;
    [SerializeField]
    private UIEquipmentDetails _details;
    [SerializeField]
    private Image _classIcon;
    [SerializeField]
    private TextMeshProUGUI _className;

    private ILoadout _previewLoadout;

    private void Awake() {
        // Working on a clone keeps selections out of the real loadout until OnToggledOff commits
        // them.
        _previewLoadout = EquipmentManager.Loadout.Clone();
        _previewLoadout.LoadoutChanged += UpdateDisplayOnPreviewChanges;
    }

    private void Start() {
        _preview.Set(_previewLoadout);
        InitList();

        SetupListeners();
    }

    private void OnEnable() {
        // Runs on every enable, so reopening resyncs the preview, the weapon details and the list.
        StartCoroutine(SetPreviewAtEndOfFrame());
    }

    private IEnumerator SetPreviewAtEndOfFrame() {
        yield return new WaitForEndOfFrame();
        _preview.Set(_previewLoadout);
        _details.DisplayProfile(EquipmentManager.Loadout.Weapon);
        UpdateLists();
    }

    private void OnDestroy() {
        TeardownListeners();
    }

    private void UpdatePreviewWhenLoadoutChanges() {
        // Keeps the preview in step when the real loadout changes outside this screen.
        _previewLoadout.Set(EquipmentManager.Loadout, true);
    }
    
    private void UpdateDisplayOnPreviewChanges() {
        _classIcon.sprite = SkyVuResources.Instance.Load<Sprite>(_previewLoadout.Weapon.LoadingIconName);
        _className.text = _previewLoadout.Weapon.ClassName;
    }

    private void SetupListeners() {
        _keyToggledUI.Hidden += OnToggledOff;
        _keyToggledUI.Shown += OnToggledOn;

        EquipmentManager.Loadout.LoadoutChanged += UpdatePreviewWhenLoadoutChanges;

        _equipmentList.ItemSelected += ItemSelected;

        if (UserInventoryManager.IsFullyLoaded) {
            PopulateLists();
        } else {
            // PopulateLists removes itself from this event, so a later fetch does not refill the
            // list.
            UserInventoryManager.FetchInventorySucceeded += PopulateLists;
        }
    }

    private void TeardownListeners() {
        // The null checks let teardown run even when the loadout, list or preview no longer
        // exists.
        if (EquipmentManager.Loadout != null) {
            EquipmentManager.Loadout.LoadoutChanged -= UpdatePreviewWhenLoadoutChanges;
        }

        _keyToggledUI.Shown -= OnToggledOn;
        _keyToggledUI.Hidden -= OnToggledOff;
        UserInventoryManager.FetchInventorySucceeded -= PopulateLists;
        if (_equipmentList != null) {
            _equipmentList.ItemSelected -= ItemSelected;
        }
        if (_previewLoadout != null) {
            _previewLoadout.LoadoutChanged -= UpdateDisplayOnPreviewChanges;
        }
    }

    private void OnToggledOn(ToggledUI toggledUi) {
        _details.DisplayProfile(EquipmentManager.Loadout.Weapon);
    }

    private void OnToggledOff(ToggledUI ui) {
        // The commit order is: copy the preview into the real loadout, send it to the Photon
        // player properties, then save.
        EquipmentManager.Loadout.Set(_previewLoadout, true);
        EquipmentManager.UpdatePhotonPlayerLoadoutProperties();
        EquipmentManager.Save();
    }

    private void ItemSelected(UIEquipmentItem item) {
        _details.DisplayProfile(item.profile);
    }

    private void InitList() {
        _equipmentList.Init(_previewLoadout);
        UpdateLists();
    }

    private void PopulateLists() {
        UserInventoryManager.FetchInventorySucceeded -= PopulateLists;

        EquipmentManager.UpdatePhotonPlayerLoadoutProperties();
        UpdateLists();
    }

    public void UpdateLists() {
        // The list is given the real loadout, not the preview.
        _equipmentList.UpdateEquipment(EquipmentManager.Loadout);
    }
}
