/*
 * Takes a passphrase through Initialize and turns byte arrays into encrypted or decrypted form.
 * Each direction is offered both synchronously and as a Task, and the synchronous forms document
 * AuthenticationException.
 */
using System.Threading.Tasks;

namespace lorveRix.Core.Services.Interface
{
    public interface IDataEncryptor
    {
        void Initialize(string passphrase);

        /// <exception cref="System.Security.Authentication.AuthenticationException"></exception>
        byte[] Encrypt(byte[] data);

        Task<byte[]> EncryptAsync(byte[] data);

        /// <exception cref="System.Security.Authentication.AuthenticationException"></exception>
        byte[] Decrypt(byte[] data);

        Task<byte[]> DecryptAsync(byte[] data);
    }
}
