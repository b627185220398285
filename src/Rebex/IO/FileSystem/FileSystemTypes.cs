using System;

namespace Rebex.IO.FileSystem
{
    /// <summary>
    /// Path of a node in a file system.
    /// </summary>
    public class NodePath
    {
    }

    /// <summary>
    /// The exception thrown by file system providers.
    /// </summary>
    public class FileSystemException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileSystemException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public FileSystemException(string message) : base(message)
        {
        }
    }
}
