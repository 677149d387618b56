/*
 * Writes a client extension type as the text Default, Private or MarketPlace into an element or
 * attribute the caller has already opened, and throws for any other value.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ClientExtensionTypeWriter
	{
		public static void WriteClientExtensionType(XmlWriter writer, ClientExtensionTypeType value)
		{
			ClientExtensionTypeType clientExtensionTypeType = value;
			switch (clientExtensionTypeType)
			{
			case ClientExtensionTypeType.Default:
				writer.WriteValue("Default");
				return;
			case ClientExtensionTypeType.Private:
				writer.WriteValue("Private");
				return;
			// The literal keeps the capital P of MarketPlace, matching the member name exactly.
			case ClientExtensionTypeType.MarketPlace:
				writer.WriteValue("MarketPlace");
				return;
			default:
				throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
			}
		}
	}
}
