/*
 * Declares a factory that creates a KeyMaterialDeriver from a secret byte array.
 */
using System.Security.Cryptography;
using Rebex.Security.Cryptography;

namespace SshCrypto
{
    interface IKeyMaterialDeriverFactory
    {
        KeyMaterialDeriver CreateDeriver(byte[] secret);
    }
}
