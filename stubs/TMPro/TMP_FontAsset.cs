// Stand-in for TextMesh Pro's TMP_FontAsset (an art placeholder that carries only its name).
namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.Object
    {
    }
}
