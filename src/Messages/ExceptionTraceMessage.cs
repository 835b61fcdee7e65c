using torneTec.Common.MessageHandler;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Messages
{
  /// <summary>
  /// Info trace for an exception. Parameters are added in order: exception type, then message.
  /// </summary>
  public class ExceptionTraceMessage : BaseMessage
  {
    public ExceptionTraceMessage( object exceptionType, object message) : base( Severity.Info)
    {
      ModuleName = "Property Configuration";
      MainModuleNumber = 201;
      SubModuleNumber = 11;
      MessageCode = 3;
      DialogFormat = DialogFormat.TraceMessage;
      base.AddParameter( exceptionType); 
      base.AddParameter( message);
    }
  }
}
