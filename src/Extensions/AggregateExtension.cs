/*
 * Extension that reports whether an AggregateException wraps at least one HttpRequestException or
 * WebException, flagging a network failure.
 */
using System;
using System.Linq;
using System.Net.Http;

namespace LormeDor.Plugins.Stickers4Kitchen.Extensions
{
    internal static class AggregateExtension
    {
        internal static bool IsNetworkError(this AggregateException aex)
        {
            return aex.InnerExceptions.Any(innerEx => innerEx is HttpRequestException or System.Net.WebException);
        }
    }
}
