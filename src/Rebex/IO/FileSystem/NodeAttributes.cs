using System;
using System.IO;
using hqclv;

namespace Rebex.IO.FileSystem
{
    /// <summary>
    /// Represents the attributes of the node.
    /// </summary>
    public class NodeAttributes : IEquatable<NodeAttributes>
    {
        /// <summary>
        /// Assigned only in the constructor, so an instance never changes after creation.
        /// </summary>
        FileAttributes attributes;

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeAttributes"/> class.
        /// </summary>
        /// <param name="fileAttributes">The file attributes.</param>
        public NodeAttributes(FileAttributes fileAttributes)
        {
            FileAttributes = fileAttributes;
        }

        /// <summary>
        /// Gets the file attributes.
        /// </summary>
        /// <value>The file attributes.</value>
        public FileAttributes FileAttributes
        {
            get => attributes;
            private set
            {
                attributes = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this node is read only.
        /// </summary>
        /// <value><b>true</b> if the node is read only, <b>false</b> otherwise.</value>
        public bool IsReadOnly
        {
            // True whenever the ReadOnly bit is set, whatever other bits are present. For example,
            // ReadOnly | Hidden gives true.
            get => (FileAttributes & FileAttributes.ReadOnly) !=
            0;
        }

        /// <summary>
        /// Determines whether the specified attributes are equal to this instance.
        /// </summary>
        /// <param name="other">The attributes to compare with.</param>
        /// <returns><b>true</b> if the attributes are equal, <b>false</b> otherwise.</returns>
        public bool Equals(NodeAttributes other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Equality compares the whole flag value. ReadOnly and ReadOnly | Archive are
            // therefore unequal even though both are read-only.
            return FileAttributes == other.FileAttributes;
        }

        /// <summary>
        /// Determines whether the specified object is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        /// <returns><b>true</b> if the object is equal to this instance, <b>false</b> otherwise.</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact type must match, so a derived instance never equals a base instance with
            // the same flags.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((NodeAttributes) obj);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash is the raw flag value, so equal attributes always hash alike. For example,
            // ReadOnly | Hidden gives 1 | 2 = 3.
            return (int) FileAttributes;
        }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(NodeAttributes left, NodeAttributes right)
        {
            // Static object.Equals: two nulls are equal, one null is unequal, and otherwise the
            // virtual Equals decides.
            return Equals(left, right);
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(NodeAttributes left, NodeAttributes right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            string format = "FileAttributes: {0}";
            var args = new object[1];
            args[0] = FileAttributes;
            return vcsjx.zqzqm(format, args);
        }
    }
}
