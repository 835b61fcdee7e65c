using torneTec.Common.MessageHandler;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Messages
{
  /// <summary>
  /// Error trace when an adapter plugin fails to initialize; it carries the plugin type name.
  /// </summary>
  public class FailInitializeAdapterPlugin : BaseMessage
  {
    public FailInitializeAdapterPlugin( object pluginTypeName) : base( Severity.Error)
    {
      ModuleName = "Property Configuration";
      MainModuleNumber = 201;
      SubModuleNumber = 11;
      MessageCode = 9;
      DialogFormat = DialogFormat.TraceMessage;
      base.AddParameter( pluginTypeName);
    }
  }
}
