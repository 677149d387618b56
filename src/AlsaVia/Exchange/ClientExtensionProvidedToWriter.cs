/*
 * Writes who a client extension is provided to, Everyone or SpecificUsers, as text on a
 * caller-positioned XmlWriter; anything else throws ArgumentOutOfRangeException.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ClientExtensionProvidedToWriter
	{
		public static void WriteClientExtensionProvidedTo(XmlWriter writer, ClientExtensionProvidedToType value)
		{
			ClientExtensionProvidedToType clientExtensionProvidedToType = value;
			// A value equal to Everyone writes Everyone; otherwise it must equal SpecificUsers, or
			// the throw below fires.
			if (clientExtensionProvidedToType != ClientExtensionProvidedToType.Everyone)
			{
				if (clientExtensionProvidedToType != ClientExtensionProvidedToType.SpecificUsers)
				{
					throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
				}
				writer.WriteValue("SpecificUsers");
				return;
			}
			else
			{
				writer.WriteValue("Everyone");
				return;
			}
		}
	}
}
