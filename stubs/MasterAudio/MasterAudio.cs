// Stand-in for the Master Audio plugin (DarkTonic): the game's files only import its namespace, which needs a type to exist outside this assembly.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
    }
}
