using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Quarovan.MStab.IO.Classic
{
    /// <summary>
    /// Marked serializable so the exception can cross remoting or AppDomain boundaries.
    /// </summary>
    [Serializable()]
    public class SoilModelException : System.Exception
    {
        public SoilModelException() : base() { }
        public SoilModelException(string message) : base(message) { }
        public SoilModelException(string message, System.Exception inner) : base(message, inner) { }

        //A constructor is needed for serialization when an
        //exception propagates from a remoting server to the client. 
        protected SoilModelException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
