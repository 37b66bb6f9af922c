// Stand-in for the Unity engine: ImageConversion.LoadImage, which sizes a texture from PNG data (no pixels are decoded).
namespace UnityEngine
{
    public static class ImageConversion
    {
        private static readonly byte[] Signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        /// <summary>Reads the width and height from the PNG header (the IHDR chunk right after the signature).</summary>
        public static bool LoadImage(this Texture2D texture, byte[] data, bool markNonReadable = false)
        {
            if (data == null || data.Length < 24) return false;
            for (int i = 0; i < Signature.Length; i++)
                if (data[i] != Signature[i]) return false;
            if (data[12] != 'I' || data[13] != 'H' || data[14] != 'D' || data[15] != 'R') return false;
            return texture.Reinitialize(BigEndian(data, 16), BigEndian(data, 20));
        }

        private static int BigEndian(byte[] d, int at) => d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3];
    }
}
