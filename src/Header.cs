/*
 * Copies the three project title lines of a classic stability input, addressed by an integer
 * handle, onto a Project object. A matching exception type for header errors is declared
 * alongside.
 */
using System;
using System.Runtime.Serialization;
using Quarovan.Standard;
using Quarovan.Standard.Project;

namespace Quarovan.MStab.IO.Classic
{
    [Serializable]
    public class HeaderException : Exception
    {
        public HeaderException()
        {}

        public HeaderException(string message)
            : base(message)
        {}

        public HeaderException(string message, Exception inner)
            : base(message, inner)
        {}

        protected HeaderException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {}
    }

    internal class Header
    {
        public void GetHeaderInfo(int handle, string aClassicFileName, Project projectInfo)
        {
            // Any exception from the read, or from a null titles result, is caught and dropped.
            // Titles already assigned before the failure stay set, and the others keep their
            // earlier values.
            try
            {
                ClassicMStabFunctionDefinitions.MStabIdentificationTitles lTitles = null;
                GetClassicMStab.GetClassicIdentificationTitles(handle, ref lTitles);
                projectInfo.Title1 = lTitles.projectTitle1;
                projectInfo.Title2 = lTitles.projectTitle2;
                projectInfo.Title3 = lTitles.projectTitle3;
            }
            catch
            {
            }
        }
    }
}
