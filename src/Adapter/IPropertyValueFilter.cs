/*
 * Declares a two-way conversion between values and strings, each direction with a CanFilter check.
 */
namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    public interface IPropertyValueFilter
    {
        string Filter(object value);

        object Filter(string stringValue);

        bool CanFilter(object value);

        bool CanFilter(string stringValue);
    }
}
