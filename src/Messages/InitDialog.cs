using torneTec.Common.MessageHandler;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Messages
{
  /// <summary>
  /// Debug-level trace message with no parameters.
  /// </summary>
  public class InitDialog : BaseMessage
  {
    public InitDialog() : base( Severity.Debug)
    {
      ModuleName = "Property Configuration";
      MainModuleNumber = 201;
      SubModuleNumber = 11;
      MessageCode = 5;
      DialogFormat = DialogFormat.TraceMessage;
    }
  }
}
