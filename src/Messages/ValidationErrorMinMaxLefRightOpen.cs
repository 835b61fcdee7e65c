using torneTec.Common.MessageHandler;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Messages
{
  /// <summary>
  /// Error shown in a detailed dialog. Parameters are added in order: value, parameter name,
  /// minimum, maximum. Keep this order when passing arguments.
  /// </summary>
  public class ValidationErrorMinMaxLefRightOpen : BaseMessage
  {
    public ValidationErrorMinMaxLefRightOpen( object paramValue, object paramName, object minValue, object maxValue) : base( Severity.Error)
    {
      ModuleName = "Property Configuration";
      MainModuleNumber = 201;
      SubModuleNumber = 11;
      MessageCode = 20;
      DialogFormat = DialogFormat.DetailedDialog;
      base.AddParameter( paramValue); 
      base.AddParameter( paramName); 
      base.AddParameter( minValue); 
      base.AddParameter( maxValue);
    }
  }
}
