using System;

namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
    /// <summary>
    /// An error that names the context (for example the type and name of a report element) in which it occurred.
    /// </summary>
    public class ContextException : Exception
    {
        public string contextType;
        public string contextName;

        public ContextException(string message, string contextType, string contextName, Exception innerException = null)
            : base(message ?? "", innerException)
        {
            this.contextType = contextType;
            this.contextName = contextName;
        }
    }
}
