/*
 * Declares the serializable exception that Definitions throws when the model or its geometry is
 * null, and then catches itself. Its four constructors pass their arguments to Exception.
 */
using System;

namespace Quarovan.MStab.IO.Classic
{
    [Serializable]
    public class DefinitionException : Exception
    {
        public DefinitionException()
        {
        }

        public DefinitionException(string message) : base(message)
        {
        }

        public DefinitionException(string message, Exception inner) : base(message, inner)
        {
        }

        protected DefinitionException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
