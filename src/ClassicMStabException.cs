/*
 * Declares the exception the GetClassicMStab methods raise when a getter returns false. The
 * protected constructor lets [Serializable] instances be rebuilt after serialization.
 */
using System;
using System.Runtime.Serialization;
namespace Quarovan.MStab.IO.Classic
{
    [Serializable]
    public class ClassicMStabException : Exception
    {
        public ClassicMStabException() { }
        public ClassicMStabException(string message) : base(message) { }
        public ClassicMStabException(string message, Exception inner) : base(message, inner) { }
        protected ClassicMStabException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context) { }
    }
}
