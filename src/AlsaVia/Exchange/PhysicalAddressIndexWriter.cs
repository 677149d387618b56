/*
 * Writes a physical address index, None, Business, Home or Other, as text on an XmlWriter; any
 * other value throws ArgumentOutOfRangeException.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class PhysicalAddressIndexWriter
	{
		public static void WritePhysicalAddressIndex(XmlWriter writer, PhysicalAddressIndexType value)
		{
			PhysicalAddressIndexType physicalAddressIndexType = value;
			switch (physicalAddressIndexType)
			{
			// None is accepted here and writes None, while PhysicalAddressKeyWriter has no None
			// case for its own type.
			case PhysicalAddressIndexType.None:
				writer.WriteValue("None");
				return;
			case PhysicalAddressIndexType.Business:
				writer.WriteValue("Business");
				return;
			case PhysicalAddressIndexType.Home:
				writer.WriteValue("Home");
				return;
			case PhysicalAddressIndexType.Other:
				writer.WriteValue("Other");
				return;
			default:
				throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
			}
		}
	}
}
