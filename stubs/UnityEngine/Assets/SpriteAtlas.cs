// Stand-in for UnityEngine.U2D.SpriteAtlas (Unity engine), written from this project's callers.
namespace UnityEngine.U2D
{
    public partial class SpriteAtlas : Object
    {
        internal Sprite[] sprites = new Sprite[0];
        public int spriteCount => sprites.Length;

        /// <summary>Fills the array with copies of the packed sprites (named "name(Clone)"); returns how many.</summary>
        public int GetSprites(Sprite[] sprites)
        {
            int n = System.Math.Min(sprites.Length, this.sprites.Length);
            for (int i = 0; i < n; i++)
                sprites[i] = this.sprites[i].CloneSprite();
            return n;
        }
    }
}
