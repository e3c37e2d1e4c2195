/*
 * Shows a prompt while a snail whose IsMineCached is true is inside the area, and hides it again
 * when that snail exits. Other snails are only logged, and Awake starts the prompt hidden.
 */
using UnityEngine;

public class ShowOnEnterAreaController : AreaController {
    [SerializeField] private GameObject _prompt;

    private void Awake() {
        _prompt.SetActive(false);
    }

    public override void OnEnterArea(SnailController snail) {
        Debug.LogFormat("Snail \"{0}\" entered Inventory area", snail.name);
        if(snail.IsMineCached) {
            this._prompt.SetActive(true);
        }
    }

    public override void OnExitArea(SnailController snail) {
        Debug.LogFormat("Snail \"{0}\" exited Inventory area", snail.name);
        if(snail.IsMineCached) {
            this._prompt.SetActive(false);
        }
    }

    public override void OnStayArea(SnailController snail) { }
}
