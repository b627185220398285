/*
 * Exercises a SOCKS5 server over real loopback sockets: each test builds a vzkln through Server,
 * optionally adjusts its ntfhj settings, connects with Open and speaks the protocol byte by byte.
 * Request, ReadReply and Read build and parse the wire messages, while Echo gives the CONNECT
 * tests a target that sends back whatever it receives. Listeners bind port 0 so the OS picks free
 * ports, and each test disposes its server and echo listener through using declarations.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using hqclv;
using Rebex;
using Xunit;

namespace Security.Tests {
    public class SocksServerTests {
        private static readonly byte[] Loopback = { 1, 127, 0, 0, 1 };

        /// <summary>
        /// Loopback TCP echo target: each accepted socket gets its own task that writes back every
        /// received chunk until the peer closes.
        /// </summary>
        private sealed class Echo : IDisposable {
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

            public Echo() {
                listener.Start();
                Task.Run(async () => {
                    while (true) {
                        var c = await listener.AcceptSocketAsync();
                        _ = Task.Run(async () => {
                            using (c) {
                                var b = new byte[4096];
                                int n;
                                while ((n = await c.ReceiveAsync(b, SocketFlags.None)) > 0)
                                    await c.SendAsync(new ArraySegment<byte>(b, 0, n), SocketFlags.None);
                            }
                        });
                    }
                });
            }

            /// <summary>
            /// Port 0 was requested, so the real port is read back from the bound endpoint after
            /// Start.
            /// </summary>
            public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

            public void Dispose() => listener.Stop();
        }

        /// <summary>
        /// Keeps only the level of each entry, which is all WrongVersionEndsSessionAndLogsError
        /// checks.
        /// </summary>
        private sealed class Log : ILogWriter {
            public readonly ConcurrentQueue<LogLevel> Levels = new ConcurrentQueue<LogLevel>();

            public void Write(LogLevel level, Type objectType, int objectId, string area, string message) => Levels.Enqueue(level);
        }

        /// <summary>
        /// configure may be null; the settings bind loopback port 0, so the server's LocalEndPoint
        /// supplies the real port.
        /// </summary>
        private static vzkln Server(Action<ntfhj> configure) {
            var settings = new ntfhj(new IPEndPoint(IPAddress.Loopback, 0));
            configure?.Invoke(settings);
            return new vzkln(settings);
        }

        private static Socket Open(EndPoint ep) {
            // Five-second timeouts turn a server that never answers into a failed test instead of
            // a hang.
            var s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = 5000, SendTimeout = 5000 };
            s.Connect(ep);
            return s;
        }

        private static byte[] Read(Socket s, int n) {
            var b = new byte[n];
            // Receive may return fewer bytes than asked, so it loops; a 0 return means the peer
            // closed and is reported as EndOfStreamException.
            for (int i = 0, r; i < n; i += r)
                if ((r = s.Receive(b, i, n - i, SocketFlags.None)) == 0) throw new EndOfStreamException();
            return b;
        }

        /// <summary>
        /// Reads VER, REP, RSV, ATYP and the first address byte, then the rest: for IPv4 three
        /// address bytes plus a 2-byte port is 5, for ATYP 4 fifteen plus port is 17, and for a
        /// domain head[4] is the name length, so length + 2.
        /// </summary>
        private static byte[] ReadReply(Socket s) {
            var head = Read(s, 5);
            return head.Concat(Read(s, head[3] == 1 ? 5 : head[3] == 4 ? 17 : head[4] + 2)).ToArray();
        }

        /// <summary>
        /// Version 5, command, reserved 0, the ATYP-prefixed address, then the port big-endian:
        /// 8080 becomes 0x1F, 0x90.
        /// </summary>
        private static byte[] Request(byte command, byte[] address, int port) =>
            new byte[] { 5, command, 0 }.Concat(address).Concat(new[] { (byte)(port >> 8), (byte)port }).ToArray();

        private static byte[] Ascii(string s) => Encoding.ASCII.GetBytes(s);

        private static void AssertConnectEchoes(Socket c, byte[] address, int port) {
            c.Send(Request(1, address, port));
            Assert.Equal(0, ReadReply(c)[1]);
            c.Send(Ascii("ping"));
            Assert.Equal(Ascii("ping"), Read(c, 4));
        }

        /// <summary>
        /// Greets offering only method 0 (no authentication), discards the two-byte choice, then
        /// returns the server's reply to request on that fresh connection.
        /// </summary>
        private static byte[] Reply(vzkln server, byte[] request) {
            using (var c = Open(server.LocalEndPoint)) {
                c.Send(new byte[] { 5, 1, 0 });
                Read(c, 2);
                c.Send(request);
                return ReadReply(c);
            }
        }

        [Fact]
        public void ConnectByIPv4RelaysBytesSentWithTheRequest() {
            using var echo = new Echo();
            using var server = Server(null);
            using var c = Open(server.LocalEndPoint);
            // Greeting, request and payload go in one send, so the server must keep the bytes that
            // arrive after the request and relay them once connected.
            c.Send(new byte[] { 5, 1, 0 }.Concat(Request(1, Loopback, echo.Port)).Concat(Ascii("ping")).ToArray());
            Assert.Equal(new byte[] { 5, 0 }, Read(c, 2));
            Assert.Equal(0, ReadReply(c)[1]);
            Assert.Equal(Ascii("ping"), Read(c, 4));
        }

        [Fact]
        public void ConnectByDomainNameRelays() {
            using var echo = new Echo();
            using var server = Server(null);
            using var c = Open(server.LocalEndPoint);
            c.Send(new byte[] { 5, 1, 0 });
            Assert.Equal(new byte[] { 5, 0 }, Read(c, 2));
            // ATYP 3 with length 9 and "localhost" makes the server resolve the name itself.
            AssertConnectEchoes(c, new byte[] { 3, 9 }.Concat(Ascii("localhost")).ToArray(), echo.Port);
        }

        [Fact]
        public void CredentialsCallbackPassesRightAndRefusesWrong() {
            using var echo = new Echo();
            using var server = Server(s => s.gjzpx = (u, p) => Task.FromResult(u == "user" && p == "pass"));
            foreach (var password in new[] { "pass", "wrong" }) {
                using var c = Open(server.LocalEndPoint);
                // Offers two methods, 0 and 2; with the callback set the server must choose 2,
                // username/password.
                c.Send(new byte[] { 5, 2, 0, 2 });
                Assert.Equal(new byte[] { 5, 2 }, Read(c, 2));
                // Username/password sub-negotiation: version 1, length 4 and "user", then the
                // password preceded by its length byte.
                c.Send(new byte[] { 1, 4 }.Concat(Ascii("user")).Concat(new[] { (byte)password.Length }).Concat(Ascii(password)).ToArray());
                if (password == "pass") {
                    Assert.Equal(new byte[] { 1, 0 }, Read(c, 2));
                    AssertConnectEchoes(c, Loopback, echo.Port);
                } else {
                    Assert.Equal(new byte[] { 1, 1 }, Read(c, 2));
                    // After status 1 the server closes, so Receive returns 0 rather than timing
                    // out.
                    Assert.Equal(0, c.Receive(new byte[1]));
                }
            }
        }

        [Fact]
        public void BindWhenAllowedRepliesTwiceAndRelays() {
            using var server = Server(s => s.mrdwf = true);
            using var c = Open(server.LocalEndPoint);
            c.Send(new byte[] { 5, 1, 0 });
            Read(c, 2);
            // Command 2 is BIND; the request port is 0 since the server picks where to listen.
            c.Send(Request(2, Loopback, 0));
            var first = ReadReply(c);
            Assert.Equal(0, first[1]);
            // Bytes 4 to 7 of the first reply hold the IPv4 listen address and bytes 8 to 9 the
            // big-endian port, so the peer connects there.
            using var peer = Open(new IPEndPoint(new IPAddress(first[4..8]), first[8] << 8 | first[9]));
            // The second reply comes once the peer is accepted and carries the peer's source port.
            var second = ReadReply(c);
            Assert.Equal(0, second[1]);
            Assert.Equal(((IPEndPoint)peer.LocalEndPoint).Port, second[8] << 8 | second[9]);
            peer.Send(Ascii("hi"));
            Assert.Equal(Ascii("hi"), Read(c, 2));
            c.Send(Ascii("yo"));
            Assert.Equal(Ascii("yo"), Read(peer, 2));
        }

        [Fact]
        public void UnsupportedRequestsGetTheirReplyCodes() {
            using var server = Server(null);
            // With default settings BIND and the unknown command 9 both get 7, command not
            // supported; ATYP 2 with no address bytes gets 8, address type not supported.
            Assert.Equal(7, Reply(server, Request(2, Loopback, 1))[1]);
            Assert.Equal(7, Reply(server, Request(9, Loopback, 1))[1]);
            Assert.Equal(8, Reply(server, new byte[] { 5, 1, 0, 2 })[1]);
        }

        [Fact]
        public void WrongVersionEndsSessionAndLogsError() {
            var log = new Log();
            using var server = Server(s => s.yfyqe = log);
            using var c = Open(server.LocalEndPoint);
            // Version byte 4 instead of 5: the server closes without a reply and must log an Error
            // entry.
            c.Send(new byte[] { 4, 1 });
            Assert.Equal(0, c.Receive(new byte[1]));
            Assert.Contains(LogLevel.Error, log.Levels);
        }
    }
}
