/*
 * Turns a Guid into an eight-byte token. Its sixteen bytes are XORed with a key held in a static
 * field, every second byte is taken from the end backwards, and each kept byte has its top bit
 * cleared. EncodeToToken stores the key before EncodeBytes reads it, so the field keeps the last
 * key set. GuidToBase64 is a separate, plain Base64 form of the unchanged bytes.
 */
using System;

namespace GuidEncoding
{
    internal class GuidTokenEncoder
    {
        public static byte[] EncodeToToken(Guid guid, int xorKey = 255)
        {
            GuidTokenEncoder.SetXorKey(xorKey);
            return GuidTokenEncoder.EncodeBytes(guid);
        }

        public static string GuidToBase64(Guid guid)
        {
            byte[] bytes = guid.ToByteArray();
            return Convert.ToBase64String(bytes);
        }

        private static byte[] EncodeBytes(Guid guid)
        {
            byte[] bytes = guid.ToByteArray();
            byte[] xored = new byte[bytes.Length];
            byte[] result = new byte[8];
            for (int i = 0; i < bytes.Length; i++)
            {
                // The XOR gives an int and the cast keeps only its low eight bits, so key 255
                // flips every bit and key 256 acts like 0.
                xored[i] = (byte)(bytes[i] ^ GuidTokenEncoder.GetXorKey());
            }
            for (int j = 0; j < result.Length; j++)
            {
                // For j = 0..7 this reads xored indexes 15, 13, ..., 1, so only odd-position bytes
                // survive, in reverse order.
                result[j] = xored[xored.Length - 1 - 2 * j];
            }
            for (int k = 0; k < result.Length; k++)
            {
                if (result[k] > 127)
                {
                    // Clears bit 7 so every token byte is in 0..127; for example, 200 becomes 72.
                    result[k] = (byte)(result[k] - 128);
                }
            }
            return result;
        }

        private static int GetXorKey()
        {
            return GuidTokenEncoder._xorKey;
        }

        private static void SetXorKey(int xorKey)
        {
            GuidTokenEncoder._xorKey = xorKey;
        }

        private static int _xorKey;
    }
}
