/*
 * Writes a UserConfigurationDictionaryObjectTypesType as XML text through XmlWriter.WriteValue.
 * Each of the ten listed members maps to a string identical to its name. Any other value throws
 * ArgumentOutOfRangeException before any write.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class UserConfigurationObjectTypeWriter
    {
        /// <summary>
        /// Writes only the type's name as text, never the dictionary value itself, and opens no
        /// element or attribute. The caller writes the surrounding markup and the value separately.
        /// </summary>
        public static void WriteUserConfigurationObjectType(XmlWriter writer, UserConfigurationDictionaryObjectTypesType value)
        {
            // Each string is a fixed literal per case rather than value.ToString(). Names such as
            // "Integer32" and "UnsignedInteger64" are written exactly as spelled here.
            switch (value)
            {
                // For example, the DateTime member writes the word "DateTime", not a formatted
                // date.
                case UserConfigurationDictionaryObjectTypesType.DateTime:
                    writer.WriteValue("DateTime");
                    return;
                case UserConfigurationDictionaryObjectTypesType.Boolean:
                    writer.WriteValue("Boolean");
                    return;
                case UserConfigurationDictionaryObjectTypesType.Byte:
                    writer.WriteValue("Byte");
                    return;
                case UserConfigurationDictionaryObjectTypesType.String:
                    writer.WriteValue("String");
                    return;
                case UserConfigurationDictionaryObjectTypesType.Integer32:
                    writer.WriteValue("Integer32");
                    return;
                case UserConfigurationDictionaryObjectTypesType.UnsignedInteger32:
                    writer.WriteValue("UnsignedInteger32");
                    return;
                case UserConfigurationDictionaryObjectTypesType.Integer64:
                    writer.WriteValue("Integer64");
                    return;
                case UserConfigurationDictionaryObjectTypesType.UnsignedInteger64:
                    writer.WriteValue("UnsignedInteger64");
                    return;
                case UserConfigurationDictionaryObjectTypesType.StringArray:
                    writer.WriteValue("StringArray");
                    return;
                case UserConfigurationDictionaryObjectTypesType.ByteArray:
                    writer.WriteValue("ByteArray");
                    return;
                default:
                    // Also catches integers cast to the enum that match no case. A rejected value
                    // leaves the writer untouched and the message shows the number.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
