/*
 * Wraps a connected socket as an asynchronous byte channel and builds a buffered field reader on
 * top of it. Writing goes through ornae, whose SendAsync may accept fewer bytes than offered, so
 * pepkl.tsqty repeats sends until the whole slice has gone. For reading, zjupp.sgdug receives
 * bytes from the channel into a fcwxz buffer, and the synchronous readers then take fields from
 * the front of that buffer. Callers must await sgdug, or use lbngk or zkzjz, before the
 * synchronous readers, which throw when the bytes are not yet buffered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace hqclv {
    /// <summary>
    /// Writing side of a channel: sends some of the given bytes and tells how many.
    /// </summary>
    internal interface ornae {
        /// <summary>
        /// The result is the number of bytes accepted, which may be less than data.Count.
        /// </summary>
        Task<int> SendAsync(ArraySegment<byte> data);
    }

    /// <summary>
    /// A two-way byte channel: reads (0 at the end of data) and ends its sending side.
    /// </summary>
    internal interface rqixl : ornae {
        /// <summary>
        /// Returns 0 only at the end of data; zjupp.sgdug treats that as a closed connection.
        /// </summary>
        Task<int> tbywh(ArraySegment<byte> buffer);

        /// <summary>
        /// Ends only the sending side: the peer sees end of data while reading here stays open.
        /// </summary>
        Task fjncp();
    }

    /// <summary>
    /// A connected socket as a channel.
    /// </summary>
    internal class rhelz : rqixl, IDisposable {
        private readonly Socket socket;

        public rhelz(Socket socket) {
            if (socket == null) throw new ArgumentNullException("socket");
            this.socket = socket;
        }

        public Task<int> tbywh(ArraySegment<byte> buffer) {
            return socket.ReceiveAsync(buffer, SocketFlags.None);
        }

        public Task<int> SendAsync(ArraySegment<byte> data) {
            return socket.SendAsync(data, SocketFlags.None);
        }

        public Task fjncp() {
            socket.Shutdown(SocketShutdown.Send);
            return Task.CompletedTask;
        }

        public void Dispose() {
            socket.Dispose();
        }
    }

    /// <summary>
    /// Channel writing helpers.
    /// </summary>
    internal static class pepkl {
        public static async Task tsqty(ornae writer, oriok<byte> data) {
            int offset = data.duuok;
            int end = data.duuok + data.Count;
            // Example: for a 10-byte slice whose first send takes 6 bytes, offset becomes 6 and a
            // second send covers the remaining 4.
            while (offset < end)
                offset += await lxdrm.hgkey(writer.SendAsync(new ArraySegment<byte>(data.aoczs, offset, end - offset)), false);
        }
    }

    /// <summary>
    /// A growable buffer of items received but not yet consumed.
    /// </summary>
    internal class fcwxz<T> {
        private T[] items;
        private int start;
        private int count;

        public fcwxz(int capacity) {
            items = new T[capacity];
        }

        public int Count {
            get { return count; }
        }

        /// <summary>
        /// Returns room for exactly <paramref name="size"/> items after the buffered ones.
        /// </summary>
        public ArraySegment<T> Reserve(int size) {
            // Runs when the room after the buffered items is too small. With 8 slots, start 5 and
            // count 2, size 3 fits once the items move to slot 0. Size 7 exceeds the 6 free slots,
            // so a new array of Math.Max(16, 9) = 16 slots is used.
            if (items.Length - start - count < size) {
                var target = items.Length - count < size ? new T[Math.Max(items.Length * 2, count + size)] : items;
                // When target is items, the source and destination overlap, which Array.Copy
                // handles correctly.
                Array.Copy(items, start, target, 0, count);
                items = target;
                start = 0;
            }
            return new ArraySegment<T>(items, start + count, size);
        }

        public void Added(int n) {
            count += n;
        }

        public oriok<T> Peek(int n) {
            if (n > count) throw new InvalidOperationException("Not enough buffered data.");
            // The slice points into the live array, so it stays valid only until a later Reserve
            // moves the items.
            return new oriok<T>(items, start, n);
        }

        public Part tbsua(int n) {
            return new Part(Peek(n));
        }

        /// <summary>
        /// Peek throws if fewer than n items are buffered, so nothing is dropped that is not there.
        /// </summary>
        public void nhpaq(int n) {
            Peek(n);
            start += n;
            count -= n;
        }

        /// <summary>
        /// Buffered items that stay in the buffer while enumerated.
        /// </summary>
        public struct Part {
            private readonly oriok<T> items;

            public Part(oriok<T> items) {
                this.items = items;
            }

            public IEnumerator<T> xhzsy() {
                return ((IEnumerable<T>)new ArraySegment<T>(items.aoczs, items.duuok, items.Count)).GetEnumerator();
            }
        }
    }

    /// <summary>
    /// Reads protocol fields from a channel through a buffer, receiving more bytes when a step needs them.
    /// </summary>
    internal class zjupp {
        private readonly fcwxz<byte> buffer;
        private readonly rqixl channel;

        public zjupp(fcwxz<byte> buffer, rqixl channel) {
            this.buffer = buffer;
            this.channel = channel;
        }

        public fcwxz<byte> eowog {
            get { return buffer; }
        }

        public async Task sgdug(int n) {
            while (buffer.Count < n) {
                // Reserve returns room for exactly the missing bytes, so one receive never takes
                // more than n minus Count.
                int read = await lxdrm.hgkey(channel.tbywh(buffer.Reserve(n - buffer.Count)), false);
                if (read == 0) throw new EndOfStreamException("Connection closed before the expected data arrived.");
                buffer.Added(read);
            }
        }

        /// <summary>
        /// The byte must already be buffered; otherwise Peek throws InvalidOperationException.
        /// </summary>
        public byte yrlrk() {
            return lhfqn(1, p => p.aoczs[p.duuok]);
        }

        public async Task<byte> lbngk() {
            await lxdrm.apxnt(sgdug(1), false);
            return yrlrk();
        }

        public void uxjur(byte expected, string message) {
            ysolk(b => b == expected, message);
        }

        public byte ysolk(Func<byte, bool> accept, string message) {
            byte b = yrlrk();
            if (!accept(b)) throw new InvalidDataException(message);
            return b;
        }

        /// <summary>
        /// Enum.ToObject accepts any byte value, whether or not T defines it.
        /// </summary>
        public T sipxu<T>() where T : struct, Enum {
            return (T)Enum.ToObject(typeof(T), yrlrk());
        }

        /// <summary>
        /// Copies the bytes out, so the result stays valid after the buffer moves or reuses its
        /// space.
        /// </summary>
        public byte[] hypwk(int n) {
            return lhfqn(n, p => {
                var bytes = new byte[n];
                Array.Copy(p.aoczs, p.duuok, bytes, 0, n);
                return bytes;
            });
        }

        public ushort upmpu() {
            // Big-endian: bytes 0x01 0xBB give 443.
            return lhfqn(2, p => (ushort)(p.aoczs[p.duuok] << 8 | p.aoczs[p.duuok + 1]));
        }

        public T lhfqn<T>(int n, Func<oriok<byte>, T> parse) {
            // Parses before consuming, so if parse throws, the bytes stay buffered.
            T value = parse(buffer.Peek(n));
            buffer.nhpaq(n);
            return value;
        }

        public async Task<T> zkzjz<T>(int n, Func<oriok<byte>, T> parse) {
            await lxdrm.apxnt(sgdug(n), false);
            return lhfqn(n, parse);
        }
    }
}
