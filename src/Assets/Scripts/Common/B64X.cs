/*
 * Converts strings to Base64 of their UTF-8 bytes XORed with a repeating key, and back again.
 * Because XOR undoes itself, one private routine serves both directions. Encode and Decode use
 * Key, a random Guid generated once per process, so their output only decodes in the same run;
 * Encrypt and Decrypt take the key from the caller.
 */
using System;
using System.Text;

namespace Assets.Scripts.Common
{
    public class B64X
    {

        public static byte[] Key = Guid.NewGuid().ToByteArray();

        public static string Encode(string value)
        {
            return Convert.ToBase64String(Encode(Encoding.UTF8.GetBytes(value), Key));
        }

        public static string Decode(string value)
        {
            return Encoding.UTF8.GetString(Encode(Convert.FromBase64String(value), Key));
        }

        public static string Encrypt(string value, string key)
        {
            return Convert.ToBase64String(Encode(Encoding.UTF8.GetBytes(value), Encoding.UTF8.GetBytes(key)));
        }

        public static string Decrypt(string value, string key)
        {
            return Encoding.UTF8.GetString(Encode(Convert.FromBase64String(value), Encoding.UTF8.GetBytes(key)));
        }

        private static byte[] Encode(byte[] bytes, byte[] key)
        {
            int ki = 0;

            for (int b = 0; b < bytes.Length; b++)
            {
                int i = b;

                bytes[i] = (byte)(bytes[i] ^ key[ki]);

                // The key index wraps around. Example: 5 bytes with a 3-byte key use key indices
                // 0, 1, 2, 0, 1. The input array is changed in place and returned.
                if (++ki == key.Length)
                {
                    ki = 0;
                }
            }
            return bytes;
        }
    }
}
