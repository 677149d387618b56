/*
 * Writes a sensitivity level, Normal, Personal, Private or Confidential, as text on an XmlWriter
 * the caller has positioned; any other value throws ArgumentOutOfRangeException.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class SensitivityChoicesWriter
	{
		public static void WriteSensitivityChoices(XmlWriter writer, SensitivityChoicesType value)
		{
			SensitivityChoicesType sensitivityChoicesType = value;
			switch (sensitivityChoicesType)
			{
			case SensitivityChoicesType.Normal:
				writer.WriteValue("Normal");
				return;
			case SensitivityChoicesType.Personal:
				writer.WriteValue("Personal");
				return;
			// The Private text is also written by ClientExtensionTypeWriter for a different enum;
			// each writer matches on its own type, not on the text.
			case SensitivityChoicesType.Private:
				writer.WriteValue("Private");
				return;
			case SensitivityChoicesType.Confidential:
				writer.WriteValue("Confidential");
				return;
			default:
				throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
			}
		}
	}
}
