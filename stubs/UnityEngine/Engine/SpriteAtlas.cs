// Stand-in for UnityEngine.U2D.SpriteAtlas: like other art, an atlas is a blank placeholder, and so is each sprite
// asked of it (named as asked).
namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        public Sprite GetSprite(string name)
        {
            return new Sprite { name = name };
        }
    }
}
