/*
 * Exception type that signals a store could not be found, with an optional message.
 */
using System;

namespace LormeDor.Plugins.Stickers4Kitchen.Exceptions
{
    internal class StoreNotFoundException : Exception
    {
        public StoreNotFoundException()
        {
        }

        public StoreNotFoundException(string message)
            : base(message)
        {
        }
    }
}
