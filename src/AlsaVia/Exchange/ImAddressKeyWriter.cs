/*
 * Writes an ImAddressKeyType value, ImAddress1, ImAddress2 or ImAddress3, as text on an XmlWriter
 * the caller has positioned; other values throw ArgumentOutOfRangeException.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ImAddressKeyWriter
	{
		public static void WriteImAddressKey(XmlWriter writer, ImAddressKeyType value)
		{
			ImAddressKeyType imAddressKeyType = value;
			switch (imAddressKeyType)
			{
			case ImAddressKeyType.ImAddress1:
				writer.WriteValue("ImAddress1");
				return;
			case ImAddressKeyType.ImAddress2:
				writer.WriteValue("ImAddress2");
				return;
			case ImAddressKeyType.ImAddress3:
				writer.WriteValue("ImAddress3");
				return;
			default:
				// The throw happens before any write.
				throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
			}
		}
	}
}
