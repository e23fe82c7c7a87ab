/*
 * Declares the serializable exception that Loads catches around its whole import. Its four
 * constructors pass their arguments straight to Exception, including serialization.
 */
using System;

namespace Quarovan.MStab.IO.Classic
{
    [Serializable]
    public class LoadsException : Exception
    {
        public LoadsException()
        {
        }

        public LoadsException(string message) : base(message)
        {
        }

        public LoadsException(string message, Exception inner) : base(message, inner)
        {
        }

        protected LoadsException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
