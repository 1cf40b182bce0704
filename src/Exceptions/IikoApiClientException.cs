/*
 * Exception type for failed server API calls, thrown by ApiClient with a message built from the
 * response status and reason.
 */
using System;

namespace LormeDor.Plugins.Stickers4Kitchen.Exceptions
{
    public class IikoApiClientException : Exception
    {
        public IikoApiClientException()
        {
        }

        public IikoApiClientException(string message) : base(message)
        {
        }

        public IikoApiClientException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Copies the given exception's message and keeps that exception as InnerException.
        /// </summary>
        public IikoApiClientException(Exception ex) : base(ex.Message, ex)
        {
        }
    }
}
