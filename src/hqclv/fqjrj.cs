using System;

namespace hqclv
{
    // ChaCha20 stream cipher: 256-bit key, 96-bit nonce and 32-bit block counter, little-endian words.
    internal class fqjrj : ovxfy, System.IDisposable
    {
        public const int fivoq = 32; // expand 32-byte k/ 256 bits
        public const int ezdwn = 12; // 3 words

        const int StateWords = 16; // 4 x 4 words (uint)

        //
        //  internal state 
        //

        readonly uint[] input;

        readonly uint[] workingBlock = new uint[StateWords];
        readonly byte[] keystream = new byte[64];

        public fqjrj(byte[] key, byte[] nonce, int counter)
        {
            if (key.Length != fivoq)
                throw new System.ArgumentException("Key must have " + fivoq + " bytes", "key");

            if (nonce.Length != ezdwn)
                throw new System.ArgumentException("Nonce must have " + ezdwn + " bytes", "nonce");

            if (Rebex.Security.Cryptography.CryptoHelper.UseFipsAlgorithmsOnly)
                throw new System.Security.Cryptography.CryptographicException("Algorithm not supported in FIPS-compliant mode.");

            // The ChaCha20 state is initialized as follows:
            // cccccccc  cccccccc  cccccccc  cccccccc
            // kkkkkkkk  kkkkkkkk  kkkkkkkk  kkkkkkkk
            // kkkkkkkk  kkkkkkkk  kkkkkkkk  kkkkkkkk
            // bbbbbbbb  nnnnnnnn  nnnnnnnn  nnnnnnnn

            // The first four words(0 - 3) are constants : 61707865 3320646e 79622d32 6b206574
            //                                               expa nd 3 2-byte k
            // The next eight words(4 - 11) are taken from the 256 - bit key by reading the bytes in little-endian order, 
            // in 4 - byte chunks.
            // Word 12 is a block counter.Words 13 - 15 are a nonce, which should not be repeated for the same key. 

            uint[] state = new uint[StateWords]
            { 
                0x61707865, 0x3320646E, 0x79622D32, 0x6B206574,
                vcysx.nfcns(key, 0),   vcysx.nfcns(key, 4),  vcysx.nfcns(key, 8),  vcysx.nfcns(key, 12),
                vcysx.nfcns(key, 16),  vcysx.nfcns(key, 20), vcysx.nfcns(key, 24), vcysx.nfcns(key, 28),
                (uint)counter,         vcysx.nfcns(nonce, 0),  vcysx.nfcns(nonce, 4),  vcysx.nfcns(nonce, 8)
            };

            // Word 12 is the only word that changes after construction. It is a uint, so after
            // 2^32 blocks it wraps to 0 and the keystream repeats. A negative counter maps to a
            // high value, for example -1 becomes 0xFFFFFFFF.
            input = state;
        }

        public void Dispose()
        {
            // Clears the key, nonce and counter words as well as the last block and keystream.
            System.Array.Clear(input, 0, StateWords);
            System.Array.Clear(workingBlock, 0, StateWords);
            System.Array.Clear(keystream, 0, 64);
        }

        public int qnwrg(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            // Only this entry point demands whole 64-byte blocks. msegv and lpqvx accept any
            // length.
            if (inputCount % InputBlockSize > 0)
                throw new System.ArgumentException("inputCount must be divisible by " + InputBlockSize); // ChaCha uses 64 byte blocks

            return lpqvx(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
        }

        public byte[] msegv(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            byte[] output = new byte[inputCount];
            lpqvx(inputBuffer, inputOffset, inputCount, output, 0);

            return output;
        }

        public int lpqvx(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            kjlrz.rrbay(inputBuffer, "inputBuffer", inputOffset, "inputOffset", inputCount, "inputCount");
            kjlrz.hlmyi(outputBuffer, outputOffset, inputCount);

            int i = inputOffset;
            int o = outputOffset;
            // Empty input generates no block and leaves the counter unchanged.
            while (i < inputOffset + inputCount)
            {
                // generate block of keystream
                fpobm();

                // encrypt in place
                int part = System.Math.Min(InputBlockSize, inputOffset + inputCount - i);
                // Only part bytes of the keystream are used, so the final block never reads past
                // inputCount.
                vcysx.twquq(inputBuffer, i, keystream, 0, outputBuffer, o, part);

                // continue
                i += InputBlockSize;
                // Each loop pass generates a fresh block, so for 130 bytes three blocks are made
                // (64 + 64 + 2), the counter advances by 3, and the last 62 keystream bytes are
                // dropped. A later call starts at the next block, not mid-block.
                o += InputBlockSize;
            }

            return inputCount;
        }

        /// <summary>
        /// Gets the input block size.
        /// </summary>
        public int InputBlockSize
        {
            get { return 64; } // ChaCha uses 512-bit block size = 16 x 32 words = 64 bytes
        }

        public int fpsrw
        {
            get { return 64; } // ChaCha uses block size of 512 bits. = 16 x 32 bits = 64 bytes
        }

        public bool xdbep
        {
            get { return true; }
        }

        public bool zlebd
        {
            get { return false; }
        }

        public void eylyd(byte[] value)
        {
            throw new System.NotSupportedException();
        }

        public void gdmtv(byte[] value)
        {
            throw new System.NotSupportedException();
        }

        public static void qhtbk(ref uint a, ref uint b, ref uint c, ref uint d)
        {
            QuarterRound(ref a, ref b, ref c, ref d);
        }

        static void QuarterRound(ref uint a, ref uint b, ref uint c, ref uint d)
        {
            // All additions wrap modulo 2^32. Each rotation is written as a shift pair whose
            // counts sum to 32: 16, 12, 8 and 7.
            a += b; d ^= a; d = (d << 16) | (d >> 16);
            c += d; b ^= c; b = (b << 12) | (b >> 20);
            a += b; d ^= a; d = (d << 8) | (d >> 24);
            c += d; b ^= c; b = (b << 7) | (b >> 25);
        }

        static void DoubleRound(uint[] x)
        {
            // For v = 0:3 QUARTERROUND(x[v],x[v + 4],x[v + 8],x[v + 12])
            QuarterRound(ref x[0], ref x[4], ref x[8], ref x[12]);
            QuarterRound(ref x[1], ref x[5], ref x[9], ref x[13]);
            QuarterRound(ref x[2], ref x[6], ref x[10], ref x[14]);
            QuarterRound(ref x[3], ref x[7], ref x[11], ref x[15]);

            // diagonal rounds
            QuarterRound(ref x[0], ref x[5], ref x[10], ref x[15]);
            // Each diagonal takes one word from every column, so the column and diagonal passes
            // together mix all 16 words.
            QuarterRound(ref x[1], ref x[6], ref x[11], ref x[12]);
            QuarterRound(ref x[2], ref x[7], ref x[8], ref x[13]);
            QuarterRound(ref x[3], ref x[4], ref x[9], ref x[14]);
        }

        public static byte[] suogf(byte[] key, byte[] nonce)
        {
            // Subkey derivation always uses block counter 0.
            fqjrj chacha = new fqjrj(key, nonce, 0);

            byte[] output = new byte[fivoq];

            // first block
            chacha.fpobm();
            // workingBlock still holds the first block with the input words already added back.
            // Only 32 of its 64 bytes go into the subkey.
            ifnwo.czgpe(chacha.workingBlock, 0, output);

            return output;
        }

        public void fpobm()
        {
            // copy state into temporary block of 16 words (uint) 
            System.Array.Copy(input, workingBlock, StateWords);

            // 10 double rounds = 20 rounds
            for (int i = 0; i < 10; i++)
                DoubleRound(workingBlock);

            // state = input + state 
            for (int i = 0; i < StateWords; i++)
                workingBlock[i] += input[i];

            // finally, keystream
            for (int i = 0; i < StateWords; i++)
                vcysx.yfjbs((int)workingBlock[i], keystream, i * 4);

            // increment the counter part of the state
            input[12]++;
        }

        public static byte[] runaf(byte[] key, int counter, byte[] nonce, byte[] block)
        {
            // Every call builds a new instance, so equal key, nonce and counter always give the
            // same output.
            fqjrj cipher = new fqjrj(key, nonce, counter);

            byte[] transformed = new byte[block.Length];
            cipher.lpqvx(block, 0, block.Length, transformed, 0);
            return transformed;
        }
    }
}
