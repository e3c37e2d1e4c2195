/*
 * Serializable pairing of a scene entry with its assigned music clip.
 */
using UnityEngine;
using Constants;

[System.Serializable]
public class SceneToMusic
{
    public SceneNames.Scenes Scene;
    public AudioClip Music;
}
