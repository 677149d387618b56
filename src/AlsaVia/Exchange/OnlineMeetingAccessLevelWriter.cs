/*
 * Writes an online meeting access level, Locked, Invited, Internal or Everyone, as text on an
 * XmlWriter; any other value throws ArgumentOutOfRangeException before anything is written.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class OnlineMeetingAccessLevelWriter
	{
		public static void WriteOnlineMeetingAccessLevel(XmlWriter writer, OnlineMeetingAccessLevelType value)
		{
			OnlineMeetingAccessLevelType onlineMeetingAccessLevelType = value;
			switch (onlineMeetingAccessLevelType)
			{
			case OnlineMeetingAccessLevelType.Locked:
				writer.WriteValue("Locked");
				return;
			case OnlineMeetingAccessLevelType.Invited:
				writer.WriteValue("Invited");
				return;
			case OnlineMeetingAccessLevelType.Internal:
				writer.WriteValue("Internal");
				return;
			// This Everyone is this enum's member. The same text is also written by
			// ClientExtensionProvidedToWriter and PresentersWriter for their own types.
			case OnlineMeetingAccessLevelType.Everyone:
				writer.WriteValue("Everyone");
				return;
			default:
				throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
			}
		}
	}
}
