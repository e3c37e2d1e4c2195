/*
 * Returns a pooled hit indicator to SmartPool after _lifeTime seconds. The timer starts in
 * OnEnable, so it restarts on every respawn from the pool.
 */
using Snails;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HitIndicationController: MonoBehaviour
{
    [SerializeField]
    private float _lifeTime;
    [SerializeField]
    private RectTransform _rect;

    public RectTransform Rect { get { return _rect; } }

    private void OnEnable()
    {
        StartCoroutine(RemoveAtEndOfLife());
    }
    
    private IEnumerator RemoveAtEndOfLife()
    {
        yield return new WaitForSeconds(_lifeTime);
        SmartPool.Despawn(this.gameObject);
    }
}
