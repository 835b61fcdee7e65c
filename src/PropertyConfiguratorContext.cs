/*
 * Holds the culture and message wrapper that the configurator passes to parts such as its property
 * descriptors. Both are set once in the constructor and can only be read afterwards.
 */
namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    using System.Globalization;
    using torneTec.Common.MessageHandler.MessageWrapper;

    internal class PropertyConfiguratorContext : IPropertyConfiguratorContext
    {
        /// <summary>
        /// Stored as given; a null culture or wrapper is not rejected.
        /// </summary>
        private CultureInfo language;
        private IMessageWrapper messageWrapper;

        public PropertyConfiguratorContext(CultureInfo language, IMessageWrapper messageWrapper)
        {
            this.language = language;
            this.messageWrapper = messageWrapper;
        }

        public CultureInfo Language
        {
            get
            {
                return this.language;
            }
        }

        public IMessageWrapper MessageWrapper
        {
            get
            {
                return this.messageWrapper;
            }
        }
    }
}
