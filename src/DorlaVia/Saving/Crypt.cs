using System;
using System.Security.Cryptography;
using System.Text;

namespace DorlaVia.Saving
{
    /// <summary>
    /// Encrypts text with a symmetric algorithm whose key and IV are derived from a password and a
    /// salt (PBKDF2). The cipher text is Base64.
    /// </summary>
    public class Crypt<T> where T : SymmetricAlgorithm, new()
    {
        private readonly byte[] _key;
        private readonly byte[] _iv;

        public Crypt(string password, byte[] salt, int keySize = 128, int iterations = 2)
        {
            using (T algorithm = new T())
            using (var derived = new Rfc2898DeriveBytes(password, salt, iterations, HashAlgorithmName.SHA1))
            {
                _key = derived.GetBytes(keySize / 8);
                _iv = derived.GetBytes(algorithm.BlockSize / 8);
            }
        }

        public string Encrypt(string text)
        {
            using (T algorithm = new T())
            using (ICryptoTransform encryptor = algorithm.CreateEncryptor(_key, _iv))
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        /// <summary>
        /// Returns false, with text null, when the cipher is not Base64 or does not decrypt with
        /// this key.
        /// </summary>
        public bool Decrypt(string cipher, out string text)
        {
            text = null;
            try
            {
                using (T algorithm = new T())
                using (ICryptoTransform decryptor = algorithm.CreateDecryptor(_key, _iv))
                {
                    byte[] data = Convert.FromBase64String(cipher);
                    text = Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
                    return true;
                }
            }
            catch (FormatException)
            {
                return false;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }
    }
}
