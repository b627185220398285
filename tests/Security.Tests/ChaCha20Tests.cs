/*
 * Checks the fqjrj stream cipher against fixed hex vectors, checks that successive calls on one
 * instance continue from the next whole keystream block, and checks that it refuses bad arguments
 * and FIPS-only mode. The static runaf call takes a key, a starting block counter, a nonce and the
 * data, and the instance methods are compared against it.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using hqclv;
using Rebex.Security.Cryptography;
using Xunit;

namespace Security.Tests
{
    public class ChaCha20Tests
    {
        /// <summary>
        /// The 32-byte key 00, 01, ..., 1F shared by every test.
        /// </summary>
        static readonly byte[] Key = Enumerable.Range(0, 32).Select(i => (byte)i).ToArray();

        /// <summary>
        /// Spaces are stripped so long vectors can be split over several lines;
        /// Convert.FromHexString throws on an odd count or a non-hex character.
        /// </summary>
        static byte[] Hex(string s) => Convert.FromHexString(s.Replace(" ", ""));

        [Fact]
        public void Rfc8439BlockVector_EncryptsZerosToSerializedBlockAndBack()
        {
            byte[] nonce = Hex("000000090000004a00000000");
            byte[] block = Hex(
                "10f1e7e4d13b5915500fdd1fa32071c4c7d1f4c733c068030422aa9ac3d46c4e" +
                "d2826446079faa0914c2d705d98b02a2b5129cd1de164eb9cbd083e8a2503c4e");

            // Encrypting 64 zero bytes from counter 1 yields the keystream block itself, and since
            // encryption is an XOR, applying it to that block gives the zeros back.
            Assert.Equal(block, fqjrj.runaf(Key, 1, nonce, new byte[64]));
            Assert.Equal(new byte[64], fqjrj.runaf(Key, 1, nonce, block));
        }

        [Fact]
        public void Rfc8439EncryptionVector_EncryptsAndDecryptsBack()
        {
            byte[] nonce = Hex("000000000000004a00000000");
            byte[] plain = Hex(
                "4c616469657320616e642047656e746c656d656e206f662074686520636c6173" +
                "73206f66202739393a204966204920636f756c64206f6666657220796f75206f" +
                "6e6c79206f6e652074697020666f7220746865206675747572652c2073756e73" +
                "637265656e20776f756c642062652069742e");
            byte[] cipher = Hex(
                "6e2e359a2568f98041ba0728dd0d6981e97e7aec1d4360c20a27afccfd9fae0b" +
                "f91b65c5524733ab8f593dabcd62b3571639d624e65152ab8f530c359f0861d8" +
                "07ca0dbf500d6a6156a38e088a22b65e52bc514d16ccf806818ce91ab7793736" +
                "5af90bbf74a35be6b40b8eedf2785e42874d");

            Assert.Equal(cipher, fqjrj.runaf(Key, 1, nonce, plain));
            Assert.Equal(plain, fqjrj.runaf(Key, 1, nonce, cipher));
        }

        [Fact]
        public void SplitMessage_EachCallStartsAtNextBlock()
        {
            byte[] nonce = new byte[12];
            byte[] message = Enumerable.Range(0, 130).Select(i => (byte)(i * 7)).ToArray();
            var cipher = new fqjrj(Key, nonce, 0);

            // 66 bytes use block 0 for bytes 0-63 and block 1 for bytes 64-65; the rest of block 1
            // is dropped, so the next call starts at block 2, as the runaf check with counter 2
            // shows.
            byte[] first = cipher.msegv(message, 0, 66);
            byte[] second = new byte[64];
            cipher.qnwrg(message, 66, 64, second, 0);

            Assert.Equal(fqjrj.runaf(Key, 0, nonce, message.Take(66).ToArray()), first);
            Assert.Equal(fqjrj.runaf(Key, 2, nonce, message.Skip(66).ToArray()), second);
        }

        [Fact]
        public void RejectsBadKeyNonceAndPartialBlock()
        {
            // ParamName shows which argument was refused: a 31-byte key first, then an 11-byte
            // nonce.
            Assert.Equal("key", Assert.Throws<ArgumentException>(() => new fqjrj(new byte[31], new byte[12], 0)).ParamName);
            Assert.Equal("nonce", Assert.Throws<ArgumentException>(() => new fqjrj(new byte[32], new byte[11], 0)).ParamName);
            var cipher = new fqjrj(Key, new byte[12], 0);
            // qnwrg takes only whole 64-byte blocks here, so a length of 63 is refused.
            Assert.Throws<ArgumentException>(() => cipher.qnwrg(new byte[63], 0, 63, new byte[63], 0));
        }

        [Fact]
        public void FipsOnlyMode_RefusesCipher()
        {
            // The flag is a static setting, so the finally block turns it off again and it does
            // not stay on for later tests.
            CryptoHelper.UseFipsAlgorithmsOnly = true;
            try
            {
                Assert.Throws<CryptographicException>(() => new fqjrj(Key, new byte[12], 0));
            }
            finally
            {
                CryptoHelper.UseFipsAlgorithmsOnly = false;
            }
        }
    }
}
