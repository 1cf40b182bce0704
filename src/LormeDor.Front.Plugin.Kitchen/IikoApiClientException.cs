/*
 * Exception type the API client throws for failed HTTP exchanges; the last constructor reuses the
 * wrapped exception's message.
 */
using System;

namespace LormeDor.Front.Plugin.Kitchen
{
    public class IikoApiClientException: Exception
    {
        public IikoApiClientException() { }

        public IikoApiClientException(string message) : base(message) { }
        
        public IikoApiClientException(string message, Exception innerException) : base(message, innerException) { }

        public IikoApiClientException(Exception ex) : base(ex.Message, ex) { }
    }
}
