// Stand-in for UnityEngine's ImageConversion.LoadImage: reads a PNG or JPEG's size into the texture (the pixels are not kept).
using System;

namespace UnityEngine
{
    public static class ImageConversion
    {
        /// <summary>Sizes the texture to the image in the data; invalid data gives Unity's 8x8 placeholder and false.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            if (data != null && (ReadPng(data, out int width, out int height) || ReadJpeg(data, out width, out height)) && width > 0 && height > 0)
            {
                tex.width = width;
                tex.height = height;
                return true;
            }
            tex.width = tex.height = 8;
            return false;
        }

        private static bool ReadPng(byte[] data, out int width, out int height)
        {
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            width = height = 0;
            if (data.Length < 24 || !data.AsSpan(0, 8).SequenceEqual(signature))
            {
                return false;
            }
            width = BigEndian(data, 16, 4);
            height = BigEndian(data, 20, 4);
            return true;
        }

        /// <summary>Walks the JPEG segments to the first start-of-frame marker, which holds the size.</summary>
        private static bool ReadJpeg(byte[] data, out int width, out int height)
        {
            width = height = 0;
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
            {
                return false;
            }
            int at = 2;
            while (at + 9 < data.Length && data[at] == 0xFF)
            {
                byte marker = data[at + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = BigEndian(data, at + 5, 2);
                    width = BigEndian(data, at + 7, 2);
                    return true;
                }
                at += 2 + BigEndian(data, at + 2, 2);
            }
            return false;
        }

        private static int BigEndian(byte[] data, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                value = (value << 8) | data[offset + i];
            }
            return value;
        }
    }
}
