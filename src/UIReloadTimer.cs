/*
 * Shows a reload as a filling image plus a can't-fire marker; both clear when the countdown ends
 * or CancelReload stops it.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class UIReloadTimer : MonoBehaviour
{
    [SerializeField] private Image _reload;
    [SerializeField] private Image _cantFire;

    private void Start()
    {
        _reload.fillAmount = 0f;
        _cantFire.gameObject.SetActive(false);
    }

    public void CountdownReload(float length)
    {
        StartCoroutine(CountdownReloadCoroutine(length));
    }

    public IEnumerator CountdownReloadCoroutine(float length)
    {
        _cantFire.gameObject.SetActive(true);
        // t gains deltaTime / length each frame, so it passes 1 after about length seconds; e.g.
        // length 2 adds 0.5 per second. A length of 0 gives an infinite step, and the loop ends
        // after its first frame.
        float step = (1 / length);
        for (float t = 0.0f; t <= 1.0f; t += Time.deltaTime * step)
        {
            _reload.fillAmount = t;
            yield return null;
        }
        _reload.fillAmount = 0f;
        _cantFire.gameObject.SetActive(false);
    }

    public void CancelReload()
    {
        // Stops every coroutine on this component, including overlapping countdowns from repeated
        // CountdownReload calls.
        StopAllCoroutines();

        _reload.fillAmount = 0f;
        _cantFire.gameObject.SetActive(false);
    }
}
