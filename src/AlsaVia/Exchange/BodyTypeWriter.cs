/*
 * Writes a body type as the text HTML or Text on an XmlWriter, into an element or attribute the
 * caller has already opened. Any other value throws before anything is written.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class BodyTypeWriter
	{
		public static void WriteBodyType(XmlWriter writer, BodyTypeType value)
		{
			BodyTypeType bodyTypeType = value;
			if (bodyTypeType != BodyTypeType.HTML)
			{
				if (bodyTypeType != BodyTypeType.Text)
				{
					throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
				}
				writer.WriteValue("Text");
				return;
			}
			else
			{
				writer.WriteValue("HTML");
				return;
			}
		}
	}
}
