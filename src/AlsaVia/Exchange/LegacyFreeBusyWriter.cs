/*
 * Writes a legacy free/busy status as one of six strings, Free, Tentative, Busy, OOF,
 * WorkingElsewhere or NoData, into an element or attribute the caller has opened; other values
 * throw.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class LegacyFreeBusyWriter
	{
		public static void WriteLegacyFreeBusy(XmlWriter writer, LegacyFreeBusyType value)
		{
			LegacyFreeBusyType legacyFreeBusyType = value;
			switch (legacyFreeBusyType)
			{
			case LegacyFreeBusyType.Free:
				writer.WriteValue("Free");
				return;
			case LegacyFreeBusyType.Tentative:
				writer.WriteValue("Tentative");
				return;
			case LegacyFreeBusyType.Busy:
				writer.WriteValue("Busy");
				return;
			// OOF is written in capitals, exactly as the member is spelled.
			case LegacyFreeBusyType.OOF:
				writer.WriteValue("OOF");
				return;
			case LegacyFreeBusyType.WorkingElsewhere:
				writer.WriteValue("WorkingElsewhere");
				return;
			case LegacyFreeBusyType.NoData:
				writer.WriteValue("NoData");
				return;
			default:
				throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
			}
		}
	}
}
