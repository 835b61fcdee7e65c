using System;

using torneTec.Common.MessageHandler;
using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;


namespace torneTec.ConfigurationDesk.PropertyConfiguration.Messages
{
    /// <summary>
    /// Post an error message when the user ha specified a parmaeter 
    /// value and if it doesnot match the required data type.
    /// </summary>
    public class InvalidParameterType : BaseMessage
    {
        /// <summary>
        /// Errormessage constructor
        /// </summary>
        /// <param name="paramName">
        /// parameter name or parameter type is added as the argument to 
        /// the message.
        /// </param>
        /// <param name="paramValue">
        /// parameter value specified is added as the argument to the message.
        /// </param>
        /// <param name="paramType">
        /// parameter value which is expected is added as the argument to the 
        /// message.
        /// </param>
        public InvalidParameterType(object paramName, object paramValue, object paramType)
            : base(Severity.Error)
        {
            // Every message in this module shares main number 201 and sub number 11; MessageCode
            // alone tells them apart and must stay unique.
            base.ModuleName = "Property Configuration";
            base.MainModuleNumber = 201;
            base.SubModuleNumber = 11;
            base.MessageCode = 1;
            // LogError is set for the errors the user should see; DialogFormat.None messages are
            // only recorded.
            base.DialogFormat = DialogFormat.LogError;
            // The parameters are added in the order name, entered value, expected type; the
            // message text refers to them by position.
            this.AddParameter(paramName);
            this.AddParameter(paramValue);
            this.AddParameter(paramType);
        }
    }

    /// <summary>
    /// Post an information message when the user has choosen an adapter plugin dll
    /// </summary>
    public class PluginFound : BaseMessage
    {
        /// <summary>
        /// Information message constructor
        /// </summary>
        /// <param name="fileName">
        /// The name of adapter plugin is added as an argument to the message.
        /// </param>
        public PluginFound(object fileName)
            : base(Severity.Information)
        {
            base.ModuleName = "Property Configuration";
            base.MainModuleNumber = 201;
            base.SubModuleNumber = 11;
            // Codes 3 to 9 are not used by the messages in this file.
            base.MessageCode = 10;
            base.DialogFormat = DialogFormat.None;
            this.AddParameter(fileName);
        }
    }

    /// <summary>
    /// Posts an error message when no adapter plugins are available.
    /// </summary>
    public class NoAdapterPluginAvailable : BaseMessage
    {
        /// <summary>
        /// Error message constructor.
        /// </summary>
        public NoAdapterPluginAvailable()
            : base(Severity.Error)
        {
            base.ModuleName = "Property Configuration";
            base.MainModuleNumber = 201;
            base.SubModuleNumber = 11;
            base.MessageCode = 11;
            base.DialogFormat = DialogFormat.LogError;
        }
    }

    /// <summary>
    /// Post an error message for an unexpected configuration failure.
    /// </summary>
    public class UnexpectedConfigurationError : BaseMessage
    {
        /// <summary>
        /// Error message constructor
        /// </summary>
        public UnexpectedConfigurationError()
            : base(Severity.Error)
        {
            base.ModuleName = "Property Configuration";
            base.MainModuleNumber = 201;
            base.SubModuleNumber = 11;
            base.MessageCode = 12;
            base.DialogFormat = DialogFormat.LogError;
        }
    }

    /// <summary>
    /// Post an error message,if the user has entered invalid parameter format. 
    /// </summary>
    public class ParameterFormatError : BaseMessage
    {
        /// <summary>
        /// Message constructor
        /// </summary>
        /// <param name="paramName">
        /// The name of parameter is added as an argument to the message.
        /// </param>
        public ParameterFormatError(Object paramName)
            : base(Severity.Error)
        {
            base.ModuleName = "Property Configuration";
            base.MainModuleNumber = 201;
            base.SubModuleNumber = 11;
            base.MessageCode = 13;
            // This error uses DialogFormat.None, unlike the other parameter errors, so it is not
            // shown in the log error dialog.
            base.DialogFormat = DialogFormat.None;
            this.AddParameter(paramName);
        }
    }

    /// <summary>
    /// Post an information message once the lookup of adapter plugins
    /// has completed.
    /// </summary>
    public class LookUpAdapterPluginsFinished : BaseMessage
    {
        /// <summary>
        /// Information message constructor.
        /// </summary>
        public LookUpAdapterPluginsFinished()
            : base(Severity.Information)
        {
            base.ModuleName = "Property Configuration";
            base.MainModuleNumber = 201;
            base.SubModuleNumber = 11;
            base.MessageCode = 14;
            base.DialogFormat = DialogFormat.None;
        }
    }

    /// <summary>
    /// Post an information message if the INI configuration file not been
    /// found.
    /// </summary>
    public class ConfigFileNotFound : BaseMessage
    {
        /// <summary>
        /// Message constructor
        /// </summary>
        public ConfigFileNotFound()
            : base(Severity.Information)
        {
            base.ModuleName = "Property Configuration";
            base.MainModuleNumber = 201;
            base.SubModuleNumber = 11;
            base.MessageCode = 15;
            base.DialogFormat = DialogFormat.None;
        }
    }


    /// <summary>
    /// Post an error message, if the some expected configuration data by tracking/navigation control
    /// is not set.
    /// </summary>
    public class ConfigurationDataNotSet : BaseMessage
    {
        /// <summary>
        /// Message constructor
        /// </summary>
        public ConfigurationDataNotSet()
            : base(Severity.Error)
        {
            base.ModuleName = "Property Configuration";
            base.MainModuleNumber = 201;
            base.SubModuleNumber = 11;
            base.MessageCode = 16;
            base.DialogFormat = DialogFormat.None;
        }
    }

    /// <summary>
    /// Post an error message, if the user has specified a value which is 
    /// expected to be in a particular range but the value specified doesnot 
    /// meet the minimum value mentioned.
    /// </summary>
    public class ValidationErrorTextLength : BaseMessage
    {
        /// <summary>
        /// Message constructor
        /// </summary>
        /// <param name="paramName">
        /// The name of the parameter is added as an argument to the message.
        /// </param>
        /// <param name="minValue">
        /// The minimum valid value is added as an argument to the message.
        /// </param>
        public ValidationErrorTextLength(Object paramName, Object minValue)
            : base(Severity.Error)
        {
            base.ModuleName = "Property Configuration";
            base.MainModuleNumber = 201;
            base.SubModuleNumber = 11;
            base.MessageCode = 17;
            base.DialogFormat = DialogFormat.LogError;
            // Only the name and minimum are passed; the entered text is not part of this message.
            this.AddParameter(paramName);
            this.AddParameter(minValue);
        }
    }

    /// <summary>
    /// Post an error message, if the user has specified a value which is expected
    /// to be in a particular range but the value specified doesnot meet the minimum
    /// or maximum values mentioned.
    /// </summary>
    public class ValidationErrorMinMaxLeftOpen : BaseMessage
    {
        /// <summary>
        /// Message constructor
        /// </summary>
        /// <param name="paramName">
        /// The name of the parameter is added as an argument to the message.
        /// </param>
        /// <param name="minValue">
        /// The minimum valid value is added as an argument to the message.
        /// </param>
        /// <param name="maxValue">
        /// The maximum valid value is added as an argument to the message.
        /// </param>
        /// <param name="paramValue">
        /// The parameter value specified is added as an argument to the message.
        /// </param>
        public ValidationErrorMinMaxLeftOpen(Object paramName, Object minValue, Object maxValue, Object paramValue)
            : base(Severity.Error)
        {
            base.ModuleName = "Property Configuration";
            base.MainModuleNumber = 201;
            base.SubModuleNumber = 11;
            base.MessageCode = 18;
            base.DialogFormat = DialogFormat.LogError;
            // The parameter order here is name, min, max, value, while ValidationErrorMinMax puts
            // the value first.
            this.AddParameter(paramName);
            this.AddParameter(minValue);
            this.AddParameter(maxValue);
            this.AddParameter(paramValue);
        }
    }


    /// <summary>
    /// Post an error message, if the user has specified a value which is expected
    /// to be in a particular range but the value specified doesnot meet the minimum
    /// or maximum values mentioned.
    /// </summary>
    public class ValidationErrorMinMaxRightOpen : BaseMessage
    {
        /// <summary>
        /// Message constructor
        /// </summary>
        /// <param name="paramName">
        /// The name of the parameter is added as an argument to the message.
        /// </param>
        /// <param name="minValue">
        /// The minimum valid value is added as an argument to the message.
        /// </param>
        /// <param name="maxValue">
        /// The maximum valid value is added as an argument to the message.
        /// </param>
        /// <param name="paramValue">
        /// The parameter value specified is added as an argument to the message.
        /// </param>
        public ValidationErrorMinMaxRightOpen(Object paramName, Object minValue, Object maxValue, Object paramValue)
            : base(Severity.Error)
        {
            base.ModuleName = "Property Configuration";
            base.MainModuleNumber = 201;
            base.SubModuleNumber = 11;
            base.MessageCode = 19;
            base.DialogFormat = DialogFormat.LogError;
            this.AddParameter(paramName);
            this.AddParameter(minValue);
            this.AddParameter(maxValue);
            this.AddParameter(paramValue);
        }
    }


    /// <summary>
    /// Post an error message that the entered value is outside the
    /// specified range.
    /// </summary>
    public class ValidationErrorMinMax : BaseMessage
    {
        /// <summary>
        /// Message constructor
        /// </summary>
        /// <param name="paramValue">
        /// The new parameter value is added as an argument to the message.
        /// </param>
        /// <param name="paramName">
        /// The name of the parameter is added as an argument to the message.
        /// </param>
        /// <param name="minValue">
        /// The minimum valid value is added as an argument to the message.
        /// </param>
        /// <param name="maxValue">
        /// The maximum valid value is added as an argument to the message.
        /// </param>
        public ValidationErrorMinMax(Object paramValue, Object paramName, Object minValue, Object maxValue)
            : base(Severity.Error)
        {
            base.ModuleName = "Property Configuration";
            base.MainModuleNumber = 201;
            base.SubModuleNumber = 11;
            // Code 2 sits outside the 10 to 19 group used by the other messages here, next to code
            // 1 for InvalidParameterType.
            base.MessageCode = 2;
            base.DialogFormat = DialogFormat.LogError;
            // The value comes first here, then name, min and max; callers must follow this order,
            // which differs from the left and right open variants.
            this.AddParameter(paramValue);
            this.AddParameter(paramName);
            this.AddParameter(minValue);
            this.AddParameter(maxValue);
        }
    }
}
