// Stand-in for UnityEngine.Texture, Texture2D, ImageConversion and Sprite (Unity engine), written from this project's callers.
namespace UnityEngine
{
    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            name = "";
        }
    }

    public static partial class ImageConversion
    {
        /// <summary>Takes the image's size from its PNG or JPG header; false (texture unchanged) when the data is neither.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            // The markNonReadable argument is ignored and only the width and height change,
            // whereas Unity decodes the pixels into the texture and, when markNonReadable is true,
            // frees its CPU-side copy so the pixels can no longer be read.
            if (!ReadSize(data, out int w, out int h))
                return false;
            tex.width = w;
            tex.height = h;
            return true;
        }

        internal static bool ReadSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24)
                return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            if (d[0] != 0xFF || d[1] != 0xD8)
                return false;
            for (int i = 2; i + 8 < d.Length && d[i] == 0xFF;)
            {
                int m = d[i + 1];
                if (m == 0xFF)
                {
                    i++;
                    continue;
                }
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = d[i + 5] << 8 | d[i + 6];
                    w = d[i + 7] << 8 | d[i + 8];
                    return true;
                }
                i += 2 + (d[i + 2] << 8 | d[i + 3]);
            }
            return false;
        }
    }

    public sealed partial class Sprite : Object
    {
        Vector2 normalizedPivot;
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        /// <summary>Pivot in pixels from the rect's bottom-left corner, as Unity reports it.</summary>
        public Vector2 pivot => new Vector2(rect.width * normalizedPivot.x, rect.height * normalizedPivot.y);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, normalizedPivot = pivot, pixelsPerUnit = pixelsPerUnit, name = "" };
        }

        /// <summary>A copy named "name(Clone)", as SpriteAtlas hands out.</summary>
        internal Sprite CloneSprite()
        {
            var s = Create(texture, rect, normalizedPivot, pixelsPerUnit);
            s.name = name + "(Clone)";
            return s;
        }
    }
}
