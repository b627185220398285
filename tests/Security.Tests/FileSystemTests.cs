/*
 * Tests the file-system settings, the node content wrappers, provider disposal and service lookup,
 * and NodeAttributes. Settings are checked as a mutable object that gexmm turns into a locked
 * copy. NodeContent is checked in its read-only, immediate-write and delayed-write forms and after
 * disposal. Provider is a test double whose hbqrd returns its Children list and which counts its
 * Dispose calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using hqclv;
using Rebex;
using Rebex.IO.FileSystem;
using Xunit;

namespace Security.Tests
{
    public class FileSystemTests
    {
        /// <summary>
        /// An ILogWriter that discards everything; it only gives the settings a non-null LogWriter.
        /// </summary>
        sealed class Writer : ILogWriter
        {
            public void Write(LogLevel level, Type objectType, int objectId, string area, string message) { }
        }

        class Provider : FileSystemProvider
        {
            public readonly List<IServiceLocator> Children = new List<IServiceLocator>();
            public int Disposals;
            public override FileSystemProvider CreateChildFileSystem(NodePath directoryPath) => null;
            /// <summary>
            /// These are the child providers that the service lookup and disposal reach through.
            /// </summary>
            internal override IEnumerable<IServiceLocator> hbqrd() => Children;
            /// <summary>
            /// Counts calls so the test can see each provider disposed exactly once.
            /// </summary>
            protected override void Dispose(bool disposing) { Disposals++; base.Dispose(disposing); }
        }

        /// <summary>
        /// A distinct subtype, so GetService can pick the child out from the root.
        /// </summary>
        sealed class ChildProvider : Provider { }

        [Fact]
        public void Settings_SettersWriteCopiesAndLockedCopyIsDetached()
        {
            var settings = new FileSystemProviderSettings();
            Assert.False(settings.EnableStrictChecks || settings.uhhpi || settings.EnableGetContentMethodForDirectories);
            Assert.Null(settings.LogWriter);

            settings.EnableStrictChecks = true;
            settings.LogWriter = new Writer();
            // uhhpi is true after these two assignments and false again once both are undone
            // below.
            Assert.True(settings.uhhpi);
            // gexmm returns a locked copy, and the changes to settings that follow must not reach
            // it.
            FileSystemProviderSettings locked = settings.gexmm();
            settings.LogWriter = null;
            settings.EnableStrictChecks = false;

            Assert.False(settings.uhhpi);
            Assert.True(locked.EnableStrictChecks && locked.uhhpi);
            // Calling gexmm on an already locked object returns the same instance, and any setter
            // on it throws.
            Assert.Same(locked, locked.gexmm());
            var error = Assert.Throws<FileSystemException>(() => locked.EnableGetLengthMethodForDirectories = true);
            Assert.Equal("FileSystemSettings are locked.", error.Message);
        }

        [Fact]
        public void Settings_DefaultIgnoresNullAndIsReplaced()
        {
            FileSystemProviderSettings original = FileSystemProviderSettings.Default;
            var replacement = new FileSystemProviderSettings();
            // Assigning null to Default is ignored, so the previous Default stays.
            FileSystemProviderSettings.Default = null;
            Assert.Same(original, FileSystemProviderSettings.Default);
            FileSystemProviderSettings.Default = replacement;
            Assert.Same(replacement, FileSystemProviderSettings.Default);
            // Default is process-wide, so the original is put back for other tests.
            FileSystemProviderSettings.Default = original;
        }

        [Fact]
        public void ReadOnlyContent_RefusesWritesButReadsAndSeeks()
        {
            var content = NodeContent.CreateReadOnlyContent(new MemoryStream(new byte[] { 1, 2, 3 }));
            Stream stream = content.GetStream();

            Assert.True(content.IsReadOnly);
            Assert.Equal(3, content.Length);
            // Seeking to offset 2 makes the next read return the third byte, 3.
            stream.Seek(2, SeekOrigin.Begin);
            Assert.Equal(3, stream.ReadByte());
            Assert.False(stream.CanWrite);
            Assert.Throws<NotSupportedException>(() => stream.WriteByte(0));
        }

        [Fact]
        public void ImmediateAndDelayedWriteContent_HoldTheirStreams()
        {
            var immediateStream = new MemoryStream();
            var immediate = NodeContent.CreateImmediateWriteContent(immediateStream);
            Assert.Same(immediateStream, immediate.GetStream());
            // Immediate-write content reports an ookgy object as its settings.
            Assert.IsType<ookgy>(((ISettingsSource)immediate).Settings);

            var delayedStream = new MemoryStream();
            // wvxre builds delayed-write content over the stream; a write through GetStream
            // reaches the underlying stream, and disposing the content disposes that stream.
            var delayed = NodeContent.wvxre(delayedStream, new rnfrv());
            delayed.GetStream().WriteByte(5);
            Assert.Equal(new byte[] { 5 }, delayedStream.ToArray());
            delayed.Dispose();
            Assert.False(delayedStream.CanRead);

            // A null second argument is refused under the parameter name node.
            Assert.Equal("node", Assert.Throws<ArgumentNullException>(() => NodeContent.wvxre(delayedStream, null)).ParamName);
            Assert.Throws<ArgumentNullException>(() => NodeContent.CreateDelayedWriteContent(null));
        }

        [Fact]
        public void Rixux_HandsStreamToReadOnlyContent()
        {
            var stream = new MemoryStream(new byte[] { 7 });
            var content = NodeContent.CreateImmediateWriteContent(stream);
            // rixux gives read-only content holding the same stream, which stays readable after
            // the original content is disposed; called on read-only content, rixux returns that
            // content itself.
            NodeContent readOnly = content.rixux();
            content.Dispose();

            Assert.True(readOnly.IsReadOnly);
            Assert.Equal(7, readOnly.GetStream().ReadByte());
            Assert.Same(readOnly, readOnly.rixux());
        }

        [Fact]
        public void Dispose_DisposesStreamThenMembersThrow()
        {
            var stream = new MemoryStream();
            var content = NodeContent.CreateImmediateWriteContent(stream);
            content.Dispose();
            // A second Dispose does not throw.
            content.Dispose();

            Assert.False(stream.CanRead);
            Assert.Throws<ObjectDisposedException>(() => content.Length);
            Assert.Throws<ObjectDisposedException>(() => content.GetStream());
        }

        [Fact]
        public void Provider_FindsServicesAndDisposesChildrenOnce()
        {
            var child = new ChildProvider();
            var root = new Provider();
            root.Children.Add(child);
            IServiceLocator locator = root;

            // The root matches Provider itself, ChildProvider is found only among the children
            // from hbqrd, and a type that no provider implements gives null.
            Assert.Same(root, locator.GetService<Provider>());
            Assert.Same(child, locator.GetService<ChildProvider>());
            Assert.Null(locator.GetService<IComparable>());

            root.Dispose();
            // The second Dispose does nothing more, and disposing the root also disposes its child
            // once.
            root.Dispose();
            Assert.Equal(1, root.Disposals);
            Assert.Equal(1, child.Disposals);
        }

        [Fact]
        public void NodeAttributes_CompareWholeFlagValue()
        {
            var readOnlyHidden = new NodeAttributes(FileAttributes.ReadOnly | FileAttributes.Hidden);

            Assert.True(readOnlyHidden.IsReadOnly);
            Assert.False(new NodeAttributes(FileAttributes.Hidden).IsReadOnly);
            Assert.True(readOnlyHidden == new NodeAttributes(FileAttributes.ReadOnly | FileAttributes.Hidden));
            Assert.NotEqual(new NodeAttributes(FileAttributes.ReadOnly), new NodeAttributes(FileAttributes.ReadOnly | FileAttributes.Archive));
            // Equality and hash code use the whole flag value: ReadOnly (1) with Hidden (2) hashes
            // to 3, and an extra Archive flag makes two values unequal.
            Assert.Equal(3, readOnlyHidden.GetHashCode());
            Assert.Equal("FileAttributes: ReadOnly, Hidden", readOnlyHidden.ToString());
        }
    }
}
