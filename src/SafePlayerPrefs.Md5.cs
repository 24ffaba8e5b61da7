/*
 * Hashes a string with MD5 for SafePlayerPrefs.
 */
using System.Security.Cryptography;
using System.Text;

public partial class SafePlayerPrefs
{
    /// <summary>
    /// Lower-case hex MD5 of the string's UTF-8 bytes.
    /// </summary>
    private static string Md5Sum(string strToEncrypt)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(strToEncrypt);

        using (MD5 md5 = MD5.Create())
        {
            byte[] hashBytes = md5.ComputeHash(bytes);

            StringBuilder hashString = new StringBuilder(hashBytes.Length * 2);
            for (int i = 0; i < hashBytes.Length; i++)
            {
                // x2 writes each byte as two lower-case hex digits, keeping leading zeros, so the
                // 16-byte digest always gives 32 characters.
                hashString.Append(hashBytes[i].ToString("x2"));
            }

            return hashString.ToString();
        }
    }
}
