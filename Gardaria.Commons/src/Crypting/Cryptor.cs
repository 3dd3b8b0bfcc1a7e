using System.Security.Cryptography;

namespace Gardaria.Crypting
{
    /// <summary>
    /// AES (CBC, PKCS7) with the key and IV derived from a password and salt by PBKDF2 (SHA-1, 1000
    /// rounds): the format of the dictionary apps' offline content.
    /// </summary>
    public static class Cryptor
    {
        public static byte[] DecryptAes(byte[] data, string password, byte[] salt)
        {
            using (var aes = Create(password, salt))
                return aes.DecryptCbc(data, aes.IV);
        }

        public static byte[] EncryptAes(byte[] data, string password, byte[] salt)
        {
            using (var aes = Create(password, salt))
                return aes.EncryptCbc(data, aes.IV);
        }

        private static Aes Create(string password, byte[] salt)
        {
            var bytes = Rfc2898DeriveBytes.Pbkdf2(password, salt, 1000, HashAlgorithmName.SHA1, 48);
            var aes = Aes.Create();
            aes.Key = bytes[..32];
            aes.IV = bytes[32..];
            return aes;
        }
    }
}
