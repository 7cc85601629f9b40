using System.Security.Cryptography;
using System.Text;

namespace Rensaren.Core
{
    public class SaveDataEncryption
    {
        private static string AesIV = "PLACEHOLDER_IV16";
        private static string AesKey = "PLACEHOLDER_KEY1";

        /// <summary>
        /// The save data is encrypted and output as a string.
        /// </summary>
        /// <param name="text">Convert this text to base64 after encryption.</param>
        /// <param name="initialize_vector">Specify a vector 128 bits long (16 bytes in UTF-8). If this is not specified, the default vector is used. This cannot be restored unless you know the vector value.</param>
        /// <param name="key">Specify a key with a length of 128, 192 or 256 bits (16, 24 or 32 bytes in UTF-8). If this is not specified, the default key is used. This cannot be restored unless you know the key value.</param>
        /// <returns>Return the encrypted string.</returns>
        public static string Archive(string text, string initialize_vector = null, string key = null)
        {
            using (var aes = new RijndaelManaged())
            {
                if (initialize_vector == null) initialize_vector = AesIV;
                if (key == null) key = AesKey;

                aes.BlockSize = 128;
                aes.KeySize = 128;
                // Key bytes come from UTF-8, so a 16-character ASCII key gives 16 bytes (128
                // bits); a string of another byte length makes the Key setter throw.
                aes.Key = Encoding.UTF8.GetBytes(key);
                // The IV must encode to exactly 16 bytes to match the 128-bit block size.
                aes.IV = Encoding.UTF8.GetBytes(initialize_vector);
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                // The text is encoded as UTF-16 (Encoding.Unicode), so Unarchive must decode with
                // the same encoding or the result is garbled.
                var srcbytes = Encoding.Unicode.GetBytes(text);
                using (var encrypter = aes.CreateEncryptor())
                {
                    return System.Convert.ToBase64String(encrypter.TransformFinalBlock(srcbytes, 0, srcbytes.Length));
                }
            }
        }

        /// <summary>
        /// Reverses Archive; the same IV and key must be passed, and a wrong key or altered input
        /// usually throws on PKCS7 padding rather than returning text.
        /// </summary>
        public static string Unarchive(string text, string initialize_vector = null, string key = null)
        {
            using (var aes = new RijndaelManaged())
            {
                if (initialize_vector == null) initialize_vector = AesIV;
                if (key == null) key = AesKey;

                aes.BlockSize = 128;
                aes.KeySize = 128;
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = Encoding.UTF8.GetBytes(initialize_vector);
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                // Throws FormatException if the input is not valid Base64.
                var srcbytes = System.Convert.FromBase64String(text);
                using (var decrypter = aes.CreateDecryptor())
                {
                    var dest = decrypter.TransformFinalBlock(srcbytes, 0, srcbytes.Length);
                    return Encoding.Unicode.GetString(dest);
                }
            }
        }
    }
}
