namespace TelriRa.CommonSystemServices.Security
{
    /// <summary>
    /// An interface for an encryption service.
    /// </summary>
    public interface IEncryptionService
    {
        /// <summary>
        /// A method used for encrypting a text.
        /// </summary>
        /// <param name="plainText">The text to encrypt</param>
        /// <param name="key">The encryption key</param>
        /// <param name="initializationVector">The initialization vector</param>
        /// <returns>An encrypted text</returns>
        string Encrypt(string plainText, string key, string initializationVector);

        /// <summary>
        /// A method used for decrypting a text.
        /// </summary>
        /// <param name="encryptedText">The encrypted text to decrypt</param>
        /// <param name="key">The encryption key</param>
        /// <param name="initializationVector">The initialization vector</param>
        /// <returns>A decrypted text</returns>
        string Decrypt(string encryptedText, string key, string initializationVector);
    }
}
