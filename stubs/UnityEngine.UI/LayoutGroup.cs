// Stand-in for Unity UI's LayoutGroup and its horizontal, vertical and grid kinds (layout is not computed).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        /// <summary>Positions are not laid out: nothing is drawn.</summary>
        public virtual void SetLayoutHorizontal()
        {
        }
    }

    public class HorizontalLayoutGroup : LayoutGroup
    {
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
    }
}
