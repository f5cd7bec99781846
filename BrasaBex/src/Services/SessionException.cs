/*
 * Exception for failed session opening that carries a SessionErrorStatus. The message constructor
 * sets InvalidPhoneNumber when the message starts with that prefix, ignoring case. Other messages
 * and null get Unkown.
 */
using System;

namespace BrasaBex.Services
{
    public class SessionException : Exception
    {
        public const string InvalidPhoneNumber = "Unsupported or invalid phone number ";

        public SessionErrorStatus ErrorStatus { get; }

        public SessionException(string errorMessage) : base(errorMessage)
        {
            ErrorStatus = errorMessage?.StartsWith(InvalidPhoneNumber, StringComparison.InvariantCultureIgnoreCase) == true
                ? SessionErrorStatus.InvalidPhoneNumber
                : SessionErrorStatus.Unkown;
        }

        /// <summary>
        /// Keeps Exception's default message, and the status defaults to Unkown.
        /// </summary>
        public SessionException(SessionErrorStatus errorStatus = SessionErrorStatus.Unkown)
        {
            ErrorStatus = errorStatus;
        }
    }
}
