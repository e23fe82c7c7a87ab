/*
 * Declares an exception with the usual message and inner-exception constructors. The protected
 * SerializationInfo constructor lets [Serializable] instances be rebuilt after serialization.
 */
using System;
using System.Runtime.Serialization;
namespace Quarovan.MStab.IO.Classic
{
    [Serializable]
    public class CalculationException : Exception
    {
        public CalculationException() { }
        public CalculationException(string message) : base(message) { }
        public CalculationException(string message, Exception inner) : base(message, inner) { }
        protected CalculationException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context) { }
    }
}
