/*
 * Encrypts and decrypts strings with AES in CBC mode with PKCS7 padding, taking the key and IV as
 * ASCII strings and exchanging ciphertext as Base64. Both operations validate their arguments
 * first, then configure a fresh provider through Init. As a result, text encrypted here decrypts
 * only with the same key and IV. The methods are explicit interface members, reachable only
 * through IEncryptionService.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

using JetBrains.Annotations;



namespace TelriRa.CommonSystemServices.Security
{
    [Export(typeof(IEncryptionService))]
    class EncryptionService : IEncryptionService
    {
        string IEncryptionService.Encrypt(string plainText, [NotNull] string key, [NotNull] string initializationVector)
        {
            ValidateArguments(plainText, key, initializationVector);

            using (AesCryptoServiceProvider aes = new AesCryptoServiceProvider())
            {
                Init(aes, key, initializationVector);

                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    // Plain text is UTF-16 encoded at two bytes per character: "ab" becomes 4
                    // bytes, PKCS7 pads it to one 16-byte block, and Base64 turns that into 24
                    // characters.
                    byte[] encryptedBytes = Encoding.Unicode.GetBytes(plainText);
                    byte[] value = encryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
                    return Convert.ToBase64String(value);    
                }
            }
        }

        string IEncryptionService.Decrypt(string encryptedText, [NotNull] string key, [NotNull] string initializationVector)
        {
            ValidateArguments(encryptedText, key, initializationVector);

            using (AesCryptoServiceProvider aes = new AesCryptoServiceProvider())
            {
                Init(aes, key, initializationVector);

                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] encryptedBytes = Convert.FromBase64String(encryptedText);
                    // A wrong key or IV usually fails padding removal here and throws
                    // CryptographicException; malformed Base64 has already failed with
                    // FormatException on the line above.
                    byte[] value = decryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
                    return Encoding.Unicode.GetString(value);  
                }
            }
        }

        static void Init([NotNull] AesCryptoServiceProvider aes, [NotNull] string key, [NotNull] string initializationVector)
        {
            aes.KeySize = 256;
            aes.BlockSize = 128;
            aes.Mode = CipherMode.CBC;
            aes.IV = Encoding.ASCII.GetBytes(initializationVector);
            // The Key setter accepts only legal AES lengths, so the key must be 16, 24 or 32 ASCII
            // characters, and it overrides the KeySize set above; the IV must be exactly 16
            // characters to match the block size.
            aes.Key = Encoding.ASCII.GetBytes(key);
            aes.Padding = PaddingMode.PKCS7;
        }

        private static void ValidateArguments(string content, string key, string initializationVector)
        {
            if (string.IsNullOrWhiteSpace(content))
            { throw new ArgumentException("Value cannot be null or empty.", nameof(content)); }
            if (string.IsNullOrWhiteSpace(key))
            { throw new ArgumentException("Value cannot be null or empty.", nameof(key)); }
            // Non-ASCII characters are rejected because Encoding.ASCII would turn each into '?',
            // silently changing the key bytes.
            if (key.Any(c => c > 127))
            { throw new ArgumentException("Value must contain ASCII characters only.", nameof(key)); }
            if (string.IsNullOrWhiteSpace(initializationVector))
            { throw new ArgumentException("Value cannot be null or empty.", nameof(initializationVector)); }
            if (initializationVector.Any(c => c > 127))
            { throw new ArgumentException("Value must contain ASCII characters only.", nameof(initializationVector)); }
        }
    }
}
