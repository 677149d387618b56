/*
 * Writes a location source as one of six literal strings, None, LocationServices,
 * PhonebookServices, Device, Contact or Resource, on an XmlWriter; any other value throws
 * ArgumentOutOfRangeException.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class LocationSourceWriter
	{
		public static void WriteLocationSource(XmlWriter writer, LocationSourceType value)
		{
			LocationSourceType locationSourceType = value;
			switch (locationSourceType)
			{
			// None is an accepted value that writes the text None, not an empty string or a
			// skipped element.
			case LocationSourceType.None:
				writer.WriteValue("None");
				return;
			case LocationSourceType.LocationServices:
				writer.WriteValue("LocationServices");
				return;
			case LocationSourceType.PhonebookServices:
				writer.WriteValue("PhonebookServices");
				return;
			case LocationSourceType.Device:
				writer.WriteValue("Device");
				return;
			case LocationSourceType.Contact:
				writer.WriteValue("Contact");
				return;
			case LocationSourceType.Resource:
				writer.WriteValue("Resource");
				return;
			default:
				throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
			}
		}
	}
}
