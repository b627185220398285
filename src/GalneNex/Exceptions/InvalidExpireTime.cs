/*
 * Declares an internal exception that passes its message, plus an optional inner exception,
 * straight to System.Exception.
 */
namespace GalneNex.Exceptions
{
    class InvalidExpireTime : System.Exception
    {
        public InvalidExpireTime(string message)
            : base(message)
        { }
        public InvalidExpireTime(string message, System.Exception inner)
            : base(message, inner)
        { }
    }
}
