// Stand-in for the Unity engine: ImageConversion.LoadImage, which takes a PNG's size into a Texture2D (pixels are
// not decoded, nothing is drawn), and the texture size it sets.
using System.Linq;

namespace UnityEngine
{
    public partial class Texture
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public partial class Texture2D
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public static class ImageConversion
    {
        private static readonly byte[] Png = { 137, 80, 78, 71, 13, 10, 26, 10 };

        /// <summary>Reads the width and height of a PNG (its IHDR chunk); false for other data.</summary>
        public static bool LoadImage(this Texture2D texture, byte[] data)
        {
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(Png)) return false;
            texture.width = BigEndian(data, 16);
            texture.height = BigEndian(data, 20);
            return true;
        }

        private static int BigEndian(byte[] d, int at) => d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3];
    }
}
