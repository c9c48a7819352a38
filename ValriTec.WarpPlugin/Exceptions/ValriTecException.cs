/*
 * Defines the plugin's own exception type with the usual constructors, so callers can catch plugin
 * failures apart from other exceptions.
 */
using System;
using System.Runtime.Serialization;

namespace TelriRa.ValriTec.WarpPlugin.Exceptions
{
    [Serializable]
    public class ValriTecException : Exception
    {
        public ValriTecException()
        {
        }

        public ValriTecException(string message)
            : base(message)
        {
        }

        public ValriTecException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Rebuilds an instance from serialized data; the stored fields are handed straight to the
        /// base Exception.
        /// </summary>
        protected ValriTecException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
