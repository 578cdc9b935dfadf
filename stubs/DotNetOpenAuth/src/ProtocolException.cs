// A stand-in for DotNetOpenAuth.Messaging: the exception a failed OAuth2 request raises, and the
// collection helper callers use.
using System;
using System.Collections.Generic;

namespace DotNetOpenAuth.Messaging
{
    public class ProtocolException : Exception
    {
        public ProtocolException(string message, Exception inner) : base(message, inner) { }
    }

    public static class MessagingUtilities
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> values)
        {
            foreach (var value in values) collection.Add(value);
        }
    }
}
