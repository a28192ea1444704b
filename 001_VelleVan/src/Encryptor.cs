using System.IO;
using System.Security.Cryptography;

namespace VelleVan
{
    public static class Encryptor
    {
        static readonly byte[] Salt = { 0x56, 0x65, 0x6c, 0x6c, 0x65, 0x56, 0x61, 0x6e };

        /// <summary>
        /// AES (CBC, PKCS7) of data, with the key and IV derived from the password bytes, so the
        /// same data and password always give the same result.
        /// </summary>
        public static byte[] AES_Encrypt(byte[] data, byte[] password)
        {
            using (var derived = new Rfc2898DeriveBytes(password, Salt, 1000))
            using (var aes = Aes.Create())
            {
                aes.Key = derived.GetBytes(32);
                aes.IV = derived.GetBytes(16);
                using (var output = new MemoryStream())
                {
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        crypto.Write(data, 0, data.Length);
                    }
                    return output.ToArray();
                }
            }
        }
    }
}
