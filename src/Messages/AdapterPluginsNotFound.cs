using torneTec.Common.MessageHandler;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Messages
{
  /// <summary>
  /// Error reported when adapter plugins are not found; no dialog is shown.
  /// </summary>
  public class AdapterPluginsNotFound : BaseMessage
  {
    public AdapterPluginsNotFound() : base( Severity.Error)
    {
      ModuleName = "Property Configuration";
      MainModuleNumber = 201;
      SubModuleNumber = 11;
      MessageCode = 4;
      DialogFormat = DialogFormat.NoDialog;
    }
  }
}
