/*
 * Serializable record linking one emote type to its sprite and sound.
 */
using UnityEngine;

[System.Serializable]
public class EmoticonData
{
    public Constants.Emote type;
    public Sprite sprite;
    public AudioClip sound;
}
