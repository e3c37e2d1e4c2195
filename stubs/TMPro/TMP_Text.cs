// Stand-in for TextMesh Pro's TMP_Text, TextMeshProUGUI and TextMeshPro (the text and colour they show).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        protected string m_text = string.Empty;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>The 3D text, placed in the world rather than on a canvas.</summary>
    public class TextMeshPro : TMP_Text
    {
    }
}
