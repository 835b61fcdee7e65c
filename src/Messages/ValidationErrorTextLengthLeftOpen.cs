using torneTec.Common.MessageHandler;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Messages
{
  /// <summary>
  /// Error shown in a detailed dialog. Parameters are added in order: parameter name, minimum,
  /// maximum.
  /// </summary>
  public class ValidationErrorTextLengthLeftOpen : BaseMessage
  {
    public ValidationErrorTextLengthLeftOpen( object paramName, object minValue, object maxValue) : base( Severity.Error)
    {
      ModuleName = "Property Configuration";
      MainModuleNumber = 201;
      SubModuleNumber = 11;
      MessageCode = 7;
      DialogFormat = DialogFormat.DetailedDialog;
      base.AddParameter( paramName); 
      base.AddParameter( minValue); 
      base.AddParameter( maxValue);
    }
  }
}
