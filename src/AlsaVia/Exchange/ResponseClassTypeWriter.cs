/*
 * Writes a ResponseClassType member through an XmlWriter as its text, which equals the member
 * name. For example, Warning writes "Warning".
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange {
	/// <summary>
	/// Writes a ResponseClassType value as its schema text.
	/// </summary>
	
	internal class ResponseClassTypeWriter {
		public ResponseClassTypeWriter() {}
		public static void WriteEnumValue(System.Xml.XmlWriter writer, ResponseClassType value) {
			switch (value) {
				// An unmatched value throws before writing, so the writer is unchanged.
				default:
					throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
				case ResponseClassType.Success:
					writer.WriteValue("Success");
					return;
				case ResponseClassType.Warning:
					writer.WriteValue("Warning");
					return;
				case ResponseClassType.Error:
					writer.WriteValue("Error");
					return;
			}
		}
	}
}
