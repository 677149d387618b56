/*
 * Writes an email address slot key, EmailAddress1, EmailAddress2 or EmailAddress3, as text on an
 * XmlWriter; any other value throws before anything is written.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class EmailAddressKeyWriter
	{
		public static void WriteEmailAddressKey(XmlWriter writer, EmailAddressKeyType value)
		{
			EmailAddressKeyType emailAddressKeyType = value;
			switch (emailAddressKeyType)
			{
			case EmailAddressKeyType.EmailAddress1:
				writer.WriteValue("EmailAddress1");
				return;
			case EmailAddressKeyType.EmailAddress2:
				writer.WriteValue("EmailAddress2");
				return;
			case EmailAddressKeyType.EmailAddress3:
				writer.WriteValue("EmailAddress3");
				return;
			// Only these three slots are accepted, so a fourth would need a new case here.
			default:
				throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
			}
		}
	}
}
