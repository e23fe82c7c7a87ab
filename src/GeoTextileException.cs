/*
 * Declares the serializable exception that GeoTextiles catches around its import. Its four
 * constructors pass their arguments straight to Exception, including the constructor used for
 * serialization.
 */
using System;

namespace Quarovan.MStab.IO.Classic
{
    [Serializable]
    public class GeoTextileException : Exception
    {
        public GeoTextileException()
        {
        }

        public GeoTextileException(string message) : base(message)
        {
        }

        public GeoTextileException(string message, Exception inner) : base(message, inner)
        {
        }

        protected GeoTextileException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
