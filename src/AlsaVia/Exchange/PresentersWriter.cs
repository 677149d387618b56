/*
 * Writes a presenters setting, Disabled, Internal or Everyone, as text on an XmlWriter using
 * nested equality tests; a value equal to none of the three throws.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class PresentersWriter
	{
		public static void WritePresenters(XmlWriter writer, PresentersType value)
		{
			PresentersType presentersType = value;
			// Disabled is tested first, then Internal, then Everyone. For example, Internal fails
			// the first test, passes the second and writes Internal.
			if (presentersType != PresentersType.Disabled)
			{
				if (presentersType != PresentersType.Internal)
				{
					if (presentersType != PresentersType.Everyone)
					{
						throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
					}
					writer.WriteValue("Everyone");
					return;
				}
				else
				{
					writer.WriteValue("Internal");
					return;
				}
			}
			else
			{
				writer.WriteValue("Disabled");
				return;
			}
		}
	}
}
