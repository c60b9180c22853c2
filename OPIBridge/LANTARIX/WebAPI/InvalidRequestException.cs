/*
 * Exception that carries only a message and adds no state of its own.
 */
using System;

namespace LANTARIX.WebAPI
{
    public class InvalidRequestException : Exception
    {
        public InvalidRequestException(string message) : base(message)
        {
        }
    }
}
