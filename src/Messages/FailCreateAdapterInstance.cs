using torneTec.Common.MessageHandler;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Messages
{
  /// <summary>
  /// Error trace when an adapter instance cannot be created; it carries the plugin type name.
  /// </summary>
  public class FailCreateAdapterInstance : BaseMessage
  {
    public FailCreateAdapterInstance( object pluginTypeName) : base( Severity.Error)
    {
      ModuleName = "Property Configuration";
      MainModuleNumber = 201;
      SubModuleNumber = 11;
      MessageCode = 21;
      DialogFormat = DialogFormat.TraceMessage;
      base.AddParameter( pluginTypeName);
    }
  }
}
