/*
 * Writes a MapiPropertyTypeType member through an XmlWriter as its text, at the writer's current
 * position. The caller must have opened the element or attribute first. The class keeps no state.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange {
	/// <summary>
	/// Writes a MapiPropertyTypeType value as its schema text.
	/// </summary>
	
	internal class MapiPropertyTypeTypeWriter {
		public MapiPropertyTypeTypeWriter() {}
		/// <summary>
		/// Each case writes a string equal to the member name and returns. For example, CLSIDArray
		/// writes "CLSIDArray". If writer is null, a matching value fails with
		/// NullReferenceException at WriteValue. An unmatched value still throws
		/// ArgumentOutOfRangeException first, since the default branch never touches writer.
		/// </summary>
		public static void WriteEnumValue(System.Xml.XmlWriter writer, MapiPropertyTypeType value) {
			switch (value) {
				// This branch is taken only for a value with no case, such as an integer cast to
				// the enum. It writes nothing before throwing.
				default:
					throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
				// Most members come in pairs, a scalar form followed by its Array form, as here.
				// Boolean, Error and Null have no Array form.
				case MapiPropertyTypeType.ApplicationTime:
					writer.WriteValue("ApplicationTime");
					return;
				case MapiPropertyTypeType.ApplicationTimeArray:
					writer.WriteValue("ApplicationTimeArray");
					return;
				case MapiPropertyTypeType.Binary:
					writer.WriteValue("Binary");
					return;
				case MapiPropertyTypeType.BinaryArray:
					writer.WriteValue("BinaryArray");
					return;
				case MapiPropertyTypeType.Boolean:
					writer.WriteValue("Boolean");
					return;
				case MapiPropertyTypeType.CLSID:
					writer.WriteValue("CLSID");
					return;
				case MapiPropertyTypeType.CLSIDArray:
					writer.WriteValue("CLSIDArray");
					return;
				case MapiPropertyTypeType.Currency:
					writer.WriteValue("Currency");
					return;
				case MapiPropertyTypeType.CurrencyArray:
					writer.WriteValue("CurrencyArray");
					return;
				case MapiPropertyTypeType.Double:
					writer.WriteValue("Double");
					return;
				case MapiPropertyTypeType.DoubleArray:
					writer.WriteValue("DoubleArray");
					return;
				case MapiPropertyTypeType.Error:
					writer.WriteValue("Error");
					return;
				case MapiPropertyTypeType.Float:
					writer.WriteValue("Float");
					return;
				case MapiPropertyTypeType.FloatArray:
					writer.WriteValue("FloatArray");
					return;
				case MapiPropertyTypeType.Integer:
					writer.WriteValue("Integer");
					return;
				case MapiPropertyTypeType.IntegerArray:
					writer.WriteValue("IntegerArray");
					return;
				case MapiPropertyTypeType.Long:
					writer.WriteValue("Long");
					return;
				case MapiPropertyTypeType.LongArray:
					writer.WriteValue("LongArray");
					return;
				// Null is an ordinary member here and is written as the four-letter text "Null".
				// It does not mean the value is missing.
				case MapiPropertyTypeType.Null:
					writer.WriteValue("Null");
					return;
				case MapiPropertyTypeType.Object:
					writer.WriteValue("Object");
					return;
				case MapiPropertyTypeType.ObjectArray:
					writer.WriteValue("ObjectArray");
					return;
				case MapiPropertyTypeType.Short:
					writer.WriteValue("Short");
					return;
				case MapiPropertyTypeType.ShortArray:
					writer.WriteValue("ShortArray");
					return;
				case MapiPropertyTypeType.SystemTime:
					writer.WriteValue("SystemTime");
					return;
				case MapiPropertyTypeType.SystemTimeArray:
					writer.WriteValue("SystemTimeArray");
					return;
				case MapiPropertyTypeType.String:
					writer.WriteValue("String");
					return;
				case MapiPropertyTypeType.StringArray:
					writer.WriteValue("StringArray");
					return;
			}
		}
	}
}
