/*
 * Encrypts and decrypts strings with AES in CBC mode and PKCS7 padding, taking the key, IV and
 * ciphertext as base64 text. Encrypt pushes the text through a StreamWriter into a CryptoStream
 * over a MemoryStream and returns the collected bytes as base64. Decrypt reverses that path with a
 * reader. Both methods catch every exception and return an empty string instead.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public class EncryptionService : IEncryptionService
    {
        #region Public methods

        public string Decrypt(string encryptedData, string key, string iv)
        {
            try
            {
                string plainData;

                using (var aesCryptoServiceProvider = new AesCryptoServiceProvider())
                {
                    // The decoded key must be a valid AES length (16, 24 or 32 bytes) and the IV
                    // must be 16 bytes. Any other length throws here and ends in the empty-string
                    // result.
                    aesCryptoServiceProvider.Key = Convert.FromBase64String(key);
                    aesCryptoServiceProvider.IV = Convert.FromBase64String(iv);
                    aesCryptoServiceProvider.Mode = CipherMode.CBC;
                    aesCryptoServiceProvider.Padding = PaddingMode.PKCS7;

                    var cryptoTransform = aesCryptoServiceProvider.CreateDecryptor(aesCryptoServiceProvider.Key, aesCryptoServiceProvider.IV);

                    using (var memoryStream = new MemoryStream(Convert.FromBase64String(encryptedData)))
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Read))
                        {
                            using (var streamReader = new StreamReader(cryptoStream))
                            {
                                // StreamReader decodes as UTF-8 by default, which matches the
                                // default encoding of the StreamWriter in Encrypt.
                                plainData = streamReader.ReadToEnd();
                            }
                        }
                    }
                }

                return plainData;
            }
            catch
            {
                // Any failure lands here, including malformed base64, bad key or IV lengths, and
                // padding errors from a wrong key.
                return string.Empty;
            }
        }

        public string Encrypt(string clearData, string key, string iv)
        {
            try
            {
                byte[] encryptedArrayOfData;

                using (var aesCryptoServiceProvider = new AesCryptoServiceProvider())
                {
                    aesCryptoServiceProvider.Key = Convert.FromBase64String(key);
                    aesCryptoServiceProvider.IV = Convert.FromBase64String(iv);
                    aesCryptoServiceProvider.Mode = CipherMode.CBC;
                    aesCryptoServiceProvider.Padding = PaddingMode.PKCS7;

                    var cryptoTransform = aesCryptoServiceProvider.CreateEncryptor(aesCryptoServiceProvider.Key, aesCryptoServiceProvider.IV);

                    using (var memoryStream = new MemoryStream())
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
                        {
                            using (var streamWriter = new StreamWriter(cryptoStream))
                            {
                                streamWriter.Write(clearData);
                            }

                            // This must run after the StreamWriter is disposed, because disposing
                            // it closes the CryptoStream and writes the final padded block.
                            // MemoryStream.ToArray still works on a closed stream.
                            encryptedArrayOfData = memoryStream.ToArray();
                        }
                    }
                }

                // PKCS7 pads to whole 16-byte blocks, so "hello" (5 bytes) becomes 16 bytes, which
                // is 24 base64 characters.
                return Convert.ToBase64String(encryptedArrayOfData);
            }
            catch
            {
                return string.Empty;
            }
        }

        #endregion Public methods
    }
}
