using torneTec.Common.MessageHandler;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Messages
{
  /// <summary>
  /// Debug trace naming the plugin folder being searched for adapter plugins.
  /// </summary>
  public class LookUpAdapterPlugins : BaseMessage
  {
    public LookUpAdapterPlugins( object pluginFolder) : base( Severity.Debug)
    {
      ModuleName = "Property Configuration";
      MainModuleNumber = 201;
      SubModuleNumber = 11;
      MessageCode = 6;
      DialogFormat = DialogFormat.TraceMessage;
      base.AddParameter( pluginFolder);
    }
  }
}
