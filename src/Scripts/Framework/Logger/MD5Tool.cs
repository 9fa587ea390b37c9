using System.Security.Cryptography;
using System.Text;

namespace BrataRen.Framework.Logger
{
    public static class MD5Tool
    {
        /// <summary>
        /// MD5 of the UTF-8 bytes of the input, as lowercase hex.
        /// </summary>
        public static string CalculateMD5Hash(string i_input)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(i_input ?? string.Empty));
            StringBuilder sb = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
