/*
 * Describes a symmetric cipher that holds a key and IV and creates encrypting and decrypting
 * transforms, either from those held values or from a key and IV passed in.
 */
using System.Security.Cryptography;

namespace SshCrypto
{
    interface ISymmetricCipher
    {
        byte[] Key { get; set; }

        byte[] IV { get; set; }

        int KeySize { get; set; }

        /// <summary>
        /// Key sizes, in bits, that KeySize may take.
        /// </summary>
        KeySizes[] LegalKeySizes { get; }

        ICryptoTransform CreateEncryptor();

        ICryptoTransform CreateEncryptor(byte[] key, byte[] iv);

        ICryptoTransform CreateDecryptor();

        ICryptoTransform CreateDecryptor(byte[] key, byte[] iv);

        void GenerateKey();

        void GenerateIV();
    }
}
