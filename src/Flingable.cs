/*
 * Throws a physics object with a randomized impulse, then fades it out and destroys it. Fling adds
 * the impulse and starts a coroutine. That coroutine waits until half a second before the lifetime
 * ends. It then fades every material on every child renderer over that half second and destroys
 * the object.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Collider))]
public class Flingable : MonoBehaviour
{
    [SerializeField] private string _gameItemId;
    [SerializeField] private Rigidbody _rigidBody;

    public string GameItemId { get { return _gameItemId; } }
    /// <summary>
    /// This is the base impulse. Fling scales it by a random 1–1.33, giving 35 to about 46.6.
    /// </summary>
    private float _flingForce = 35f;

    private Renderer[] _renderers;

    private void Reset()
    {
        _rigidBody = GetComponent<Rigidbody>();
        // Sets the body up as a free, gravity-driven dynamic body so that the impulse can move it.
        _rigidBody.useGravity = true;
        _rigidBody.isKinematic = false;
        _rigidBody.constraints = RigidbodyConstraints.None;
    }

    private void Awake()
    {
        _renderers = GetComponentsInChildren<Renderer>();
    }

    public void Fling(Vector3 direction, float lifetime)
    {
        var forceAmp = _flingForce * UnityEngine.Random.Range(1f, 1.33f);
        _rigidBody.AddForce(direction * forceAmp, ForceMode.Impulse);

        StartCoroutine(FadeAndDestroyAfterSeconds(lifetime));
    }

    private IEnumerator FadeAndDestroyAfterSeconds(float seconds)
    {
        // A lifetime under 0.5 gives a negative wait, so the fade begins almost at once.
        yield return new WaitForSeconds(seconds - 0.5f);

        // t rises by twice deltaTime, so the fade takes about 0.5 s.
        for (float t = 0; t <= 1.0f; t += Time.deltaTime * 2f)
        {
            var opacity = Mathf.SmoothStep(1f, 0f, t);

            foreach (var rend in _renderers)
            {
                // materials returns this renderer's own material instances, so the fade does not
                // change shared materials.
                foreach (var mat in rend.materials)
                {
                    // Materials with _Color get their color alpha set, and those with only _Alpha
                    // get that float set. Any other material is left unchanged.
                    if (mat.HasProperty("_Color"))
                    {
                        var color = mat.color;
                        color.a = opacity;
                        mat.color = color;
                    }
                    else if (mat.HasProperty("_Alpha"))
                    {
                        mat.SetFloat("_Alpha", opacity);
                    }
                }
            }

            yield return null;
        }

        Destroy(gameObject);
    }
}
