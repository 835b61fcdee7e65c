using torneTec.Common.MessageHandler;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Messages
{
  /// <summary>
  /// Error written as a trace message when the parameter list is empty.
  /// </summary>
  public class EmptyParameterList : BaseMessage
  {
    public EmptyParameterList() : base( Severity.Error)
    {
      ModuleName = "Property Configuration";
      MainModuleNumber = 201;
      SubModuleNumber = 11;
      MessageCode = 22;
      DialogFormat = DialogFormat.TraceMessage;
    }
  }
}
