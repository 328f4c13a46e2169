/*
 * Encrypts and decrypts strings with a caller-supplied key and initialization vector, both passed
 * as strings.
 */
namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface IEncryptionService
    {
        string Encrypt(string clearData, string key, string iv);

        string Decrypt(string encryptedData, string key, string iv);
    }
}
