/*
 * Internal context exposing the UI culture and a message wrapper, both as read-only properties.
 */
using System.Globalization;
using torneTec.Common.MessageHandler.MessageWrapper;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    interface IPropertyConfiguratorContext
    {
        CultureInfo Language { get; }

        IMessageWrapper MessageWrapper { get; }
    }
}
