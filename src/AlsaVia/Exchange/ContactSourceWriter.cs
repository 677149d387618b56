/*
 * Writes a contact source, ActiveDirectory or Store, as text on an XmlWriter; a value equal to
 * neither throws ArgumentOutOfRangeException before anything is written.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ContactSourceWriter
	{
		public static void WriteContactSource(XmlWriter writer, ContactSourceType value)
		{
			ContactSourceType contactSourceType = value;
			if (contactSourceType != ContactSourceType.ActiveDirectory)
			{
				if (contactSourceType != ContactSourceType.Store)
				{
					throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
				}
				writer.WriteValue("Store");
				return;
			}
			else
			{
				writer.WriteValue("ActiveDirectory");
				return;
			}
		}
	}
}
