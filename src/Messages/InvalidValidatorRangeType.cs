using torneTec.Common.MessageHandler;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Messages
{
  /// <summary>
  /// Error trace for a validator range type. Parameters are added in order: invalid type, parameter
  /// name, expected type.
  /// </summary>
  public class InvalidValidatorRangeType : BaseMessage
  {
    public InvalidValidatorRangeType( object invalidType, object paramName, object expectedType) : base( Severity.Error)
    {
      ModuleName = "Property Configuration";
      MainModuleNumber = 201;
      SubModuleNumber = 11;
      MessageCode = 8;
      DialogFormat = DialogFormat.TraceMessage;
      base.AddParameter( invalidType); 
      base.AddParameter( paramName); 
      base.AddParameter( expectedType);
    }
  }
}
