/*
 * Exception that only forwards its message text to the base Exception.
 */
using System;

namespace ObveDex.Core.Exceptions
{
    public class CommunicationException : Exception
    {
        public CommunicationException(string message) : base(message)
        {

        }
    }
}
