using System;
using System.IO;
using System.Threading;
using hqclv;

namespace Rebex.IO.FileSystem
{
    /// <summary>
    /// Represents the content of the node.
    /// </summary>
    public sealed class NodeContent : IDisposable, ISettingsSource
    {
        /// <summary>
        /// Fixed at construction.
        /// </summary>
        readonly ContentMode mode;

        readonly Lazy<ookgy> lazyState;

        bool closedForcefully;

        bool isDisposed;

        usgxm<Stream> streamHolder;

        rnfrv node;

        static Func<ookgy> stateFactory;

        NodeContent(Stream stream, ContentMode createMode)
        {
            // A null stream throws before any wrapping or state setup takes place.
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // Only ReadOnly mode wraps the given stream. The other modes hold the caller's stream
            // as it is.
            streamHolder = new usgxm<Stream>(createMode == ContentMode.ReadOnly ? new ivcxw(new bruxk(stream, true), true) : stream);
            mode = createMode;
            isDisposed = false;
            // The factory is static and assigned on first construction, so every instance shares
            // it.
            if (stateFactory == null)
            {
                stateFactory = CreateState;
            }

            // With PublicationOnly, concurrent first reads may each call the factory, but all
            // callers get the single value that gets kept.
            lazyState = new Lazy<ookgy>(stateFactory, LazyThreadSafetyMode.PublicationOnly);
        }

        internal rnfrv yyrqh
        {
            get
            {
                ThrowIfDisposed();
                return node;
            }

            set
            {
                ThrowIfDisposed();
                node = value;
                // Each set in DelayedWrite mode passes the currently held stream to hpxcs. A
                // second set therefore builds on the result of the first.
                if (IsDelayedWrite)
                {
                    var stream = streamHolder.ysvoh;
                    streamHolder.aszdo(wpnyn.hpxcs(stream, node, this));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the content is read only.
        /// </summary>
        /// <returns>
        /// <b>true</b> if the content is read only; otherwise, <b>false</b>.
        /// </returns>
        public bool IsReadOnly
        {
            get
            {
                ThrowIfDisposed();
                return mode == ContentMode.ReadOnly;
            }
        }

        internal ookgy ghuow
        {
            get
            {
                ThrowIfDisposed();
                return lazyState.Value;
            }
        }

        bool IsDelayedWrite
        {
            get
            {
                ThrowIfDisposed();
                return mode == ContentMode.DelayedWrite;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="Stream"/> was closed forcefully.
        /// </summary>
        /// <value>
        /// <b>true</b> if the <see cref="Stream"/> was closed forcefully; otherwise, <b>false</b>.
        /// </value>
        public bool WasStreamClosedForcefully
        {
            get
            {
                ThrowIfDisposed();
                return closedForcefully;
            }
        }

        /// <summary>
        /// Gets the length of the stream in bytes.
        /// </summary>
        /// <returns>
        /// A long value representing the length of the stream in bytes.
        /// </returns>
        public long Length
        {
            get
            {
                ThrowIfDisposed();
                return GetStream().Length;
            }
        }

        internal void hlhnz(bool p0)
        {
            ThrowIfDisposed();
            // Stores the value that WasStreamClosedForcefully reports.
            closedForcefully = p0;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Repeat calls do nothing. The flag is set only after DisposeCore returns. After that,
            // every member throws ObjectDisposedException.
            if (isDisposed)
            {
                return;
            }

            DisposeCore(true);
            isDisposed = true;
        }

        fsmqy ISettingsSource.Settings
        {
            get
            {
                ThrowIfDisposed();
                return ghuow;
            }
        }

        /// <summary>
        /// Creates the read only content.
        /// </summary>
        /// <param name="stream">The stream.</param>
        public static NodeContent CreateReadOnlyContent(Stream stream)
        {
            return new NodeContent(stream, ContentMode.ReadOnly);
        }

        /// <summary>
        /// Creates the delayed write content.
        /// </summary>
        /// <param name="stream">The stream.</param>
        public static NodeContent CreateDelayedWriteContent(Stream stream)
        {
            return new NodeContent(stream, ContentMode.DelayedWrite);
        }

        internal static NodeContent xdqmq()
        {
            // Immediate-write content over a new, empty MemoryStream.
            return new NodeContent(new MemoryStream(), ContentMode.ImmediateWrite);
        }

        internal static NodeContent wvxre(Stream p0, rnfrv p1)
        {
            // The node is checked before the stream, so when both are null the exception names
            // "node".
            if (p1 == null)
            {
                throw new ArgumentNullException("node");
            }

            var content = new NodeContent(p0, ContentMode.DelayedWrite);
            content.yyrqh = p1;
            return content;
        }

        /// <summary>
        /// Creates the immediate write content.
        /// </summary>
        /// <param name="stream">The stream.</param>
        public static NodeContent CreateImmediateWriteContent(Stream stream)
        {
            return new NodeContent(stream, ContentMode.ImmediateWrite);
        }

        /// <summary>
        /// Read-only content returns itself. Otherwise the returned read-only content takes over
        /// this stream, and this instance drops its holder.
        /// </summary>
        internal NodeContent rixux()
        {
            ThrowIfDisposed();
            if (IsReadOnly)
            {
                return this;
            }

            var content = CreateReadOnlyContent(GetStream());
            streamHolder = null;
            return content;
        }

        /// <summary>
        /// Gets the stream.
        /// </summary>
        /// <returns>The stream that represents the content.</returns>
        public Stream GetStream()
        {
            ThrowIfDisposed();
            return (Stream) streamHolder;
        }

        void DisposeCore(bool disposing)
        {
            if (disposing)
            {
                // Disposes whatever stream is held at the time, which in ReadOnly mode is the
                // wrapper.
                streamHolder?.ysvoh.Dispose();
            }
        }

        void ThrowIfDisposed()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }

        static ookgy CreateState()
        {
            return new ookgy();
        }

        /// <summary>
        /// The values are distinct bits, but the code here only ever compares them for equality.
        /// </summary>
        enum ContentMode
        {
            ReadOnly = 1,

            DelayedWrite = 2,

            ImmediateWrite = 4,
        }
    }
}
