using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    /// <summary>
    /// Static utility class to register and store type converters for contact
    /// to properties mapping. 
    /// Supports per default the following built in types: int, long, byte, float, double and short.
    /// </summary>
    public static class DefaultTypeConverter
    {
        private static object lockObject = new object();

        /// <summary>
        /// Default style for integer numbers
        /// </summary>
        public static readonly NumberStyles DefaultIntegerStyle = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite
            | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent | NumberStyles.AllowHexSpecifier;

        /// <summary>
        /// Default style for floating point numbers
        /// </summary>
        public static readonly NumberStyles DefaultFloatStyle = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite
            | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent | NumberStyles.AllowHexSpecifier;

        /// <summary>
        /// Internal dictionary holds the type converers according to the type.
        /// </summary>
        private static Dictionary<Type, TypeConverter> convDict = Initialize();

        /// <summary>
        /// Set default converters.
        /// </summary>
        /// <returns>The default type converters</returns>
        private static Dictionary<Type, TypeConverter> Initialize()
        {
            // Capacity 6 matches the six built-in types. Further registrations grow the
            // dictionary.
            Dictionary<Type, TypeConverter> dict = new Dictionary<Type, TypeConverter>(6);
            // Integer types use DefaultIntegerStyle and double and float use DefaultFloatStyle.
            // Both styles currently hold the same flags, and changing one affects only the types
            // registered with it.
            dict.Add(typeof(byte), new GenericTypeConverter<byte>(DefaultIntegerStyle));
            dict.Add(typeof(short), new GenericTypeConverter<short>(DefaultIntegerStyle));
            dict.Add(typeof(int), new GenericTypeConverter<int>(DefaultIntegerStyle));
            dict.Add(typeof(double), new GenericTypeConverter<double>(DefaultFloatStyle));
            dict.Add(typeof(float), new GenericTypeConverter<float>(DefaultFloatStyle));
            dict.Add(typeof(long), new GenericTypeConverter<long>(DefaultIntegerStyle));
            return dict;
        }

        /// <summary>
        /// Returns internal registere type converter for the given type
        /// </summary>
        /// <param name="type">The type</param>
        /// <returns>Registered type converter</returns>
        /// <exception>Excepion if the type converter is not found or not
        /// initialized</exception>
        public static TypeConverter GetConverter(Type type)
        {
            // The dictionary indexer throws KeyNotFoundException for an unregistered type and
            // ArgumentNullException for null.
            return convDict[type];
        }

        /// <summary>
        /// Get for the given type the TypeConverter, if it exists.
        /// </summary>
        /// <param name="type">The type</param>
        /// <param name="converter">The type converter if the function returns true.
        /// False if the type is not available, or converter not initialized.</param>
        /// <returns>True if the converter is initialized and registered, otherwise false.</returns>
        public static bool TryGetConverter(Type type, out TypeConverter converter)
        {
            // For an unregistered type, this returns false and leaves converter null.
            return convDict.TryGetValue(type, out converter);
        }

        /// <summary>
        /// Registres a new type converter for the given type
        /// </summary>
        /// <param name="type">The type to restiger the converter for</param>
        /// <param name="converter">The type converter</param>
        public static void RegisterTypeConverter(Type type, TypeConverter converter)
        {
            lock (lockObject)
            {
                // Assigning through the indexer replaces an existing entry, so registering a
                // built-in type overrides its default converter. Add would throw instead.
                convDict[type] = converter;
            }
        }
    }
}
