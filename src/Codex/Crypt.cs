/*
 * Hashes a string's UTF-8 bytes with MD5 and returns the 16-byte digest as 32 lowercase hex
 * characters.
 */
using System.Text;
using System.Security.Cryptography;

namespace Codex
{
    /// <summary>
    /// MD5ハッシュ値など暗号
    /// </summary>
    public class Crypt
    {
        public static string GenerateMD5Hash(string str)
        {
            MD5 md5 = MD5.Create();

            StringBuilder sb = new StringBuilder();

            byte[] bs = System.Text.Encoding.UTF8.GetBytes(str);
            byte[] hs = md5.ComputeHash(bs);

            foreach (byte b in hs)
            {
                // x2 keeps leading zeros, so byte 0x0A becomes 0a.
                sb.Append(b.ToString("x2"));
            }
            md5.Clear();

            return sb.ToString();
        }
    }
}
