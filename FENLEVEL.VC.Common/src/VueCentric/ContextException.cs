/*
 * An exception type for failures to obtain a host context object, with the usual three
 * constructors and a factory that builds the standard message.
 */
using System;

namespace FENLEVEL.VC.Common.VueCentric
{
    public class ContextException : Exception
    {
        public ContextException()
        {
        }

        public ContextException(string message) : base(message)
        {
        }

        public ContextException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Builds the message from the object type name, for example 'vcPrintX'.
        /// </summary>
        public static ContextException For(string forObject)
        {
            return new ContextException($"Context initialization failed for object of type '{forObject}'.");
        }
    }
}
