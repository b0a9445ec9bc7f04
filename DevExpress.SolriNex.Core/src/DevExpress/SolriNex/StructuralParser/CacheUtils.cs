/*
 * Turns a name or path into an MD5-based hex string, used as a cache file name, so the same input
 * always maps to the same name.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
    public class CacheUtils
    {        
        public static string GetHashedFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return string.Empty;

            byte[] bytes = new byte[fileName.Length];

            for (int i = 0; i < fileName.Length; i++)
            {
                // Only the low 8 bits of each char are hashed.
                bytes[i] = unchecked((byte)fileName[i]);
            }

            HashAlgorithm hash = new MD5CryptoServiceProvider();

            byte[] hashed = hash.ComputeHash(bytes);

            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < hashed.Length; i++)
            {
                // No zero padding is added, so byte 0x0A gives "a" and 0xAB gives "ab", and the
                // names vary in length.
                string ch = Convert.ToString(hashed[i], 16);
                builder.Append(ch);
            }

            return builder.ToString();
        }
    }
}
