/*
 * Exception that carries only a message and adds no fields or behaviour of its own.
 */
using System;

namespace LANTARIX.WebAPI
{
    public class ResourceNotFoundException : Exception
    {
        public ResourceNotFoundException(string message) : base(message)
        {
        }
    }
}
