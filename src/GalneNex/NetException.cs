/*
 * Wraps another exception, reusing its message unless a separate message is supplied.
 */
namespace GalneNex
{
    using System;
    
    internal class NetException : Exception
    {
        /// <summary>
        /// A null inner throws NullReferenceException when its Message is read.
        /// </summary>
        public NetException(Exception inner)
            : this(inner.Message, inner) { }

        public NetException(string message, Exception inner)
            : base(message, inner) { }
    }
}
