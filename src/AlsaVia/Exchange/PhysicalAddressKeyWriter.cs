/*
 * Writes a physical address key, Business, Home or Other, as text on an XmlWriter; any other value
 * throws before anything is written.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class PhysicalAddressKeyWriter
	{
		public static void WritePhysicalAddressKey(XmlWriter writer, PhysicalAddressKeyType value)
		{
			PhysicalAddressKeyType physicalAddressKeyType = value;
			switch (physicalAddressKeyType)
			{
			case PhysicalAddressKeyType.Business:
				writer.WriteValue("Business");
				return;
			case PhysicalAddressKeyType.Home:
				writer.WriteValue("Home");
				return;
			case PhysicalAddressKeyType.Other:
				writer.WriteValue("Other");
				return;
			// Unlike the index writer, there is no None case here, so any value other than these
			// three throws.
			default:
				throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
			}
		}
	}
}
