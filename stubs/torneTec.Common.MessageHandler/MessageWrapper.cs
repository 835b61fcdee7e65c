// Stand-in for the maker's message bus (torneTec.Common.MessageHandler), which cannot be had:
// written from this project's callers, it keeps and prints each message submitted.
using System;
using System.Collections.Generic;
using torneTec.Common.MessageHandler.MessageService;

namespace torneTec.Common.MessageHandler.MessageWrapper
{
    /// <summary>What a module submits its messages through.</summary>
    public interface IMessageWrapper
    {
        void Submit(BaseMessage message);

        IMessageContext CreateContext();

        IMessageContext CreateContext(BaseMessage message);
    }

    /// <summary>A module's access to the message bus; its messages go to the MessageLog.</summary>
    public class MessageWrapper : IMessageWrapper, IDisposable
    {
        private readonly Stack<MessageContext> contexts = new Stack<MessageContext>();

        public MessageWrapper(int mainModuleNumber, int subModuleNumber, string moduleName)
        {
            MainModuleNumber = mainModuleNumber;
            SubModuleNumber = subModuleNumber;
            ModuleName = moduleName;
        }

        public int MainModuleNumber { get; private set; }

        public int SubModuleNumber { get; private set; }

        public string ModuleName { get; private set; }

        public void Submit(BaseMessage message)
        {
            MessageLog.Write(message, contexts.Count);
        }

        public IMessageContext CreateContext()
        {
            return CreateContext(null);
        }

        /// <summary>Opens a scope, introduced by the given message when there is one.</summary>
        public IMessageContext CreateContext(BaseMessage message)
        {
            if (message != null)
            {
                Submit(message);
            }
            MessageContext context = new MessageContext(this, message);
            contexts.Push(context);
            return context;
        }

        public void Dispose()
        {
            contexts.Clear();
        }

        private void Close(MessageContext context)
        {
            while (contexts.Count > 0 && contexts.Pop() != context)
            {
            }
        }

        private sealed class MessageContext : IMessageContext
        {
            private MessageWrapper owner;

            public MessageContext(MessageWrapper owner, BaseMessage message)
            {
                this.owner = owner;
                Message = message;
            }

            public BaseMessage Message { get; private set; }

            public void Dispose()
            {
                if (owner != null)
                {
                    owner.Close(this);
                    owner = null;
                }
            }
        }
    }
}
