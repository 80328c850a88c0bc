using System;

namespace GalbeNex
{
    /// <summary>
    /// Raised by the REST client when the service refuses a token or the delegator token has run
    /// out; the schedulers catch it to fetch a new token and try again.
    /// </summary>
    public class TokenExpiredException : Exception
    {
        public TokenExpiredException(string message) : base(message) { }
    }
}
