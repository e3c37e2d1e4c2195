/*
 * Exposes a Play method whose body is empty.
 */
using UnityEngine;

public class PlayButton : MonoBehaviour
{
    public void Play()
    {
    }
}
