// Stand-in for the maker's message bus (torneTec.Common.MessageHandler), which cannot be had:
// written from this project's callers, it keeps and prints each message submitted.
using System.Collections.Generic;
using System.Globalization;

namespace torneTec.Common.MessageHandler
{
    /// <summary>How important a message is; Info and Information are the same level.</summary>
    public enum Severity
    {
        Error,
        Debug,
        Information,
        Info = Information
    }

    /// <summary>How a message is presented; None and NoDialog both mean it is only recorded.</summary>
    public enum DialogFormat
    {
        None,
        NoDialog = None,
        TraceMessage,
        LogError,
        DetailedDialog
    }

    /// <summary>A message of a module, told apart by its module numbers and code, with positional parameters.</summary>
    public abstract class BaseMessage
    {
        private readonly List<object> parameters = new List<object>();

        protected BaseMessage(Severity severity)
        {
            Severity = severity;
        }

        public Severity Severity { get; private set; }

        public string ModuleName { get; protected set; }

        public int MainModuleNumber { get; protected set; }

        public int SubModuleNumber { get; protected set; }

        public int MessageCode { get; protected set; }

        public DialogFormat DialogFormat { get; protected set; }

        public IList<object> Parameters
        {
            get { return parameters.AsReadOnly(); }
        }

        protected void AddParameter(object parameter)
        {
            parameters.Add(parameter);
        }

        /// <summary>One line: severity, module name and numbers, code and parameters.</summary>
        public override string ToString()
        {
            List<string> texts = parameters.ConvertAll(p => p == null ? "<null>" : System.Convert.ToString(p, CultureInfo.InvariantCulture));
            return string.Format(CultureInfo.InvariantCulture, "[{0}] {1} {2}/{3} code {4} ({5}): {6}",
                Severity == Severity.Information ? "Information" : Severity.ToString(), ModuleName, MainModuleNumber,
                SubModuleNumber, MessageCode, GetType().Name, string.Join("; ", texts));
        }
    }

    /// <summary>A scope that the messages submitted until it is disposed belong to.</summary>
    public interface IMessageContext : System.IDisposable
    {
        BaseMessage Message { get; }
    }
}
