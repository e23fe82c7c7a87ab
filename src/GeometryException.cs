using System;
using System.Linq;
using System.Runtime.Serialization;
 
namespace Quarovan.MStab.IO.Classic
{
    /// <summary>
    /// Marked serializable so the exception can cross remoting or AppDomain boundaries.
    /// </summary>
    [Serializable()]
    public class GeometryException : System.Exception
    {
        public GeometryException() : base() { }
        public GeometryException(string message) : base(message) { }
        public GeometryException(string message, System.Exception inner) : base(message, inner) { }
 
        //A constructor is needed for serialization when an
        //exception propagates from a remoting server to the client. 
        protected GeometryException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
