/*
 * Encrypts and decrypts byte arrays with one Rijndael instance whose key and IV both come from a
 * single passphrase through Rfc2898DeriveBytes, using the Salt property and 300 iterations.
 * Initialize must be called before Encrypt or Decrypt; only its first call takes effect, so the
 * instance keeps the first passphrase for its lifetime. Each operation pushes the data through a
 * CryptoStream into memory in one pass, and the async variants run the same code on the thread
 * pool.
 */
using lorveRix.Core.Services.Interface;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace lorveRix.Core.Services
{
    public class DataEncryptor : IDataEncryptor
    {
        /// <summary>
        /// Set once by GenerateKey and never reset, which makes Initialize ignore later
        /// passphrases.
        /// </summary>
        bool _isEncryptorInitialized;
        const int _iterationsCount = 300;
        const int _keyLengthBytes = 32;
        const int _iVLengthBytes = 16;

        byte[] Salt { get; } = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };

        public DataEncryptor()
        {
            // Default cipher mode with PKCS7 padding, so data of any length round-trips.
            _encryptor = Rijndael.Create();
            _encryptor.Padding = PaddingMode.PKCS7;
        }

        Rijndael _encryptor { get; }

        /// <summary>
        /// The CryptoStream must be closed before ToArray, because closing writes the final padded
        /// block. With 16-byte blocks and PKCS7, 20 input bytes encrypt to 32.
        /// </summary>
        byte[] Crypt(byte[] data, ICryptoTransform encryptorOrDecryptor)
        {
            byte[] encryptedData = null;
            using (var memoryStream = new MemoryStream())
            {
                using (var encryptor = new CryptoStream(memoryStream, encryptorOrDecryptor, CryptoStreamMode.Write))
                {

                    encryptor.Write(data, 0, data.Length);
                    encryptor.Close();
                }
                encryptedData = memoryStream.ToArray();
            }
            return encryptedData;
        }
        /// <summary>
        /// The first 32 derived bytes become the 256-bit key and the next 16 the IV, drawn from the
        /// same derivation, so one passphrase always yields the same key and IV.
        /// </summary>
        void GenerateKey(string passphrase)
        {
            var passphraseBytes = new Rfc2898DeriveBytes(passphrase, Salt, _iterationsCount);
            _encryptor.Key = passphraseBytes.GetBytes(_keyLengthBytes);
            _encryptor.IV = passphraseBytes.GetBytes(_iVLengthBytes);

            _isEncryptorInitialized = true;
        }
        public void Initialize(string passphrase)
        {
            if (_isEncryptorInitialized == true)
            {
                return;
            }

            GenerateKey(passphrase);
        }

        public byte[] Encrypt(byte[] data)
        {
            return Crypt(data, _encryptor.CreateEncryptor());
        }
        public byte[] Decrypt(byte[] data)
        {
            return Crypt(data, _encryptor.CreateDecryptor());
        }
        
        /// <summary>
        /// Only moves the work to the thread pool; the instance and key are the same as for
        /// Encrypt.
        /// </summary>
        public Task<byte[]> EncryptAsync(byte[] data)
        {
            return Task.Run(() => Encrypt(data));
        }
        public Task<byte[]> DecryptAsync(byte[] data)
        {
            return Task.Run(() => Decrypt(data));
        }
    }
}
