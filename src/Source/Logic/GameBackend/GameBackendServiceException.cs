using System;

namespace BrataRen.Framework.Services.GameBackend
{
    /// <summary>
    /// Exception class to be thrown by the Game Backend Service or its modules whenever there is a problem with the backend syste,
    /// or an error occurs in the service itself.
    /// </summary>
    public class GameBackendServiceException : Exception
    {
        // Raw json string attached to this exception.
        public string rawAsJSON;

        /// <summary>
        /// Creates a GameBackendServiceException with the given message
        /// </summary>
        /// <param name="message">the message describing why the exception is being thrown</param>
        public GameBackendServiceException(string message) : base(message)
        {
        }

        /// <summary>
        /// Creates a GameBackendServiceException with the given message and json string
        /// </summary>
        /// <param name="i_message">the message describing why the exception is being thrown</param>
        /// <param name="i_rawAsJSON">the JSON string that is attached to this exception</param>
        public GameBackendServiceException(string i_message, string i_rawAsJSON) : base(i_message)
        {
            // Usually the backend's error JSON, so callers can inspect details beyond the message.
            // It stays null when the one-argument constructor is used.
            this.rawAsJSON = i_rawAsJSON;
        }
    }
}
