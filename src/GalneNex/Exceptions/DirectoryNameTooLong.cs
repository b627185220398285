/*
 * Declares an internal exception whose constructors forward a message, and optionally a causing
 * exception, to System.Exception.
 */
namespace GalneNex.Exceptions
{
    class DirectoryNameTooLong : System.Exception
    {
        public DirectoryNameTooLong(string message)
            : base(message)
        { }
        public DirectoryNameTooLong(string message, System.Exception inner)
            : base(message, inner)
        { }
    }
}
