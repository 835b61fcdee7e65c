// Stand-in for the maker's message bus (torneTec.Common.MessageHandler), which cannot be had:
// written from this project's callers, it keeps and prints each message submitted.
using System;
using System.Collections.Generic;

namespace torneTec.Common.MessageHandler.MessageService
{
    /// <summary>Where the submitted messages end up: printed one a line and kept to be read.</summary>
    public static class MessageLog
    {
        private static readonly List<BaseMessage> messages = new List<BaseMessage>();

        /// <summary>The messages submitted so far, oldest first.</summary>
        public static IList<BaseMessage> Messages
        {
            get { lock (messages) { return messages.ToArray(); } }
        }

        internal static void Write(BaseMessage message, int depth)
        {
            lock (messages)
            {
                messages.Add(message);
            }
            Console.WriteLine(new string(' ', 2 * depth) + message);
        }
    }
}
