using System;
using System.Collections.Generic;
using hqclv;

namespace Rebex.IO.FileSystem
{
    /// <summary>
    /// Base class for file systems.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2215:DisposeMethodsShouldCallBaseClassDispose")]
    public abstract class FileSystemProvider : IServiceLocator, IDisposable
    {
        bool isDisposed;

        /// <summary>
        /// Returns this instance when it implements TInterface. Otherwise it asks each child from
        /// hbqrd in order, and the first non-null answer wins. It returns null when nothing
        /// matches.
        /// </summary>
        TInterface IServiceLocator.GetService<TInterface>()
        {
            var a = this as TInterface;
            if (a == null)
            {
                a = FindInChildren<TInterface>();
            }

            return a;
        }

        /// <summary>
        /// Creates the child file system.
        /// </summary>
        /// <param name="directoryPath">The directory path.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public abstract FileSystemProvider CreateChildFileSystem(NodePath directoryPath);

        /// <summary>
        /// Initializes a new instance of the <see cref="FileSystemProvider"/> class.
        /// </summary>
        protected FileSystemProvider()
        {
            isDisposed = false;
        }

        /// <summary>
        /// The base has no children, so the lookup and child disposal do nothing unless a derived
        /// class overrides this.
        /// </summary>
        internal virtual IEnumerable<IServiceLocator> hbqrd()
        {
            return new IServiceLocator[0];
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="FileSystemProvider"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <b>true</b> to release both managed and unmanaged resources;
        /// <b>false</b> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Children are disposed only on the managed path, when disposing is true.
            if (disposing)
            {
                DisposeChildren();
            }
        }

        TInterface FindInChildren<TInterface>()
        where TInterface : class
        {
            foreach (IServiceLocator child in hbqrd())
            {
                var a = child.GetService<TInterface>();
                if (a != null)
                {
                    return a;
                }
            }

            return null;
        }

        void DisposeChildren()
        {
            foreach (IServiceLocator child in hbqrd())
            {
                // A child that yields null for IDisposable is skipped and left undisposed.
                var a = child.GetService<IDisposable>();
                if (a != null)
                {
                    a.Dispose();
                }
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing,
        /// releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Repeat calls return at once. The flag is set only after Dispose(true) returns, so if
            // it throws, a later call runs it again.
            if (isDisposed)
            {
                return;
            }

            Dispose(true);
            System.GC.SuppressFinalize(this);
            isDisposed = true;
        }
    }
}
