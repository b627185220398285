/*
 * Replays the resumed handshake from RFC 8448 and compares the derived PSK, early secret, binder
 * key, partial transcript and final ClientHello with the published bytes. The test builds a stored
 * ticket and a partial ClientHello from slices of the expected message, then lets
 * EarlyDataSecretsFactory derive the secrets and complete the message with its binder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rebex.Net;
using Rebex.Security.Cryptography;
using Xunit;

namespace Security.Tests
{
    public class Tls13PskBinderTests
    {
        // RFC 8448 §3: resumption master secret; §4: PSK, early secret, binder key and the ClientHello sent.
        const string ResumptionMasterSecret = "7df9f22020c901f59ad28148a76191249b935bf89fe8c9656ec23231c28998f2";
        const string Psk = "4ecd0eb6ec3b4d87f5d6028f922ca4c5851a277fd41311c9e62d2c9492e1c4f3";
        const string EarlySecret = "9b2d1bbb3a21cf8ff566556df5332ec1fbe064a2343edb9e57a87a0061804d26";
        const string BinderKey = "69fe131a3bbad5d63c64eebcc30e395b9d8107726a13d074e389dbc8a4e47256";
        const string ClientHello =
                "010001fc03031bc3ceb6bbe39cff938355b5a50adb6db21b7a6af649d7b4bc41" +
                "9d7876487d95000006130113031302010001cd0000000b000900000673657276" +
                "6572ff01000100000a00140012001d0017001800190100010101020103010400" +
                "3300260024001d0020e4ffb68ac05f8d96c99da26698346c6be16482badddafe" +
                "051a66b4f18d668f0b002a0000002b0003020304000d0020001e040305030603" +
                "020308040805080604010501060102010402050206020202002d00020101001c" +
                "0002400100150057000000000000000000000000000000000000000000000000" +
                "0000000000000000000000000000000000000000000000000000000000000000" +
                "0000000000000000000000000000000000000000000000000000000000000000" +
                "2900dd00b800b22c035d829359ee5ff7af4ec900000000262a6494dc486d2c8a" +
                "34cb33fa90bf1b0070ad3c498883c9367c09a2be785abc55cd226097a3a98211" +
                "7283f82a03a143efd3ff5dd36d64e861be7fd61d2827db279cce145077d454a3" +
                "664d4e6da4d29ee03725a6a4dafcd0fc67d2aea70529513e3da2677fa5906c5b" +
                "3f7d8f92f228bda40dda721470f9fbf297b5aea617646fac5c03272e970727c6" +
                "21a79141ef5f7de6505e5bfbc388e93343694093934ae4d357fad6aacb002120" +
                "3add4fb2d8fdf822a0ca3cf7678ef5e88dae990141c5924d57bb6fa31b9e5f9d";

        static byte[] Hex(string s) => Convert.FromHexString(s);

        [Fact]
        public void Rfc8448ResumedHandshake_GivesSecretsPartialTranscriptAndClientHelloWithBinder()
        {
            byte[] expected = Hex(ClientHello);
            // The §3 NewSessionTicket has ticket_age_add fad6aac5 and nonce 0000; the ticket is the §4 identity, 6 ms old.
            var ticket = new StoredSessionTicket(new NewSessionTicketMessage(0xfad6aac5, new byte[2], expected[295..473]),
                new Secret(Hex(ResumptionMasterSecret)), new Tls13CipherSuite(HashingAlgorithmId.SHA256), TimeSpan.FromMilliseconds(6));
            var tickets = new[] { ticket };
            var extensions = new List<Pair<ushort, byte[]>>();
            // Extensions start at offset 51: 4-byte handshake header, 2-byte version, 32-byte
            // random, the empty session id's length byte, 2-byte suites length plus 6 suite bytes,
            // 2 compression bytes and the 2-byte extensions length. Each pass copies one
            // type-length-value entry and stops before type 41, pre_shared_key, which comes last.
            for (int p = 51, length; expected[p + 1] != 41; p += 4 + length)
            {
                length = expected[p + 2] << 8 | expected[p + 3];
                extensions.Add(new Pair<ushort, byte[]>((ushort)(expected[p] << 8 | expected[p + 1]), expected[(p + 4)..(p + 4 + length)]));
            }
            // The dummy stands in for pre_shared_key while the binder is unknown; the assertions
            // require its identities and lengths to match the final bytes.
            PreSharedKeyExtension dummy = EarlyDataSecretsFactory.CreateDummyPreSharedKeyExtension(tickets);
            // Bytes 6 to 37 are the 32-byte random; the session id is empty and the suites follow
            // the wire order.
            var partial = new ClientHelloMessage(expected[6..38], new byte[0], new ushort[] { 0x1301, 0x1303, 0x1302 }, extensions, dummy);

            Result<EarlyDataSecretsFactoryResult> result = EarlyDataSecretsFactory.LoadAndEnhancePartialClientHelloMessageWithEarlySecrets(
                partial, new ClientHandshakeContext(), tickets, dummy.OfferedPsks.Identities,
                new TicketSecretsProvider(null, null, null, null), new PskBinderComputer(null, null));

            EarlySecrets secrets = result.Value.TicketsWithEarlySecrets.Single().EarlySecrets;
            Assert.Equal(Hex(Psk), secrets.Psk.Bytes);
            Assert.Equal(Hex(EarlySecret), secrets.EarlySecret.Bytes);
            Assert.Equal(Hex(BinderKey), secrets.ResumptionBinder.Key.Bytes);
            // The transcript stops 35 bytes short of the 512-byte message, leaving out the 2-byte
            // binders length, the 1-byte binder length and the 32-byte SHA-256 binder.
            Assert.Equal(expected[..477], partial.PartialTranscript.ToArray());
            // Encoding with the computed binder must reproduce the sent ClientHello exactly.
            Assert.Equal(expected, result.Value.NewClientHelloMessage.Encode());
        }
    }
}
