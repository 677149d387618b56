/*
 * Writes a response type as one of six strings, Unknown, Organizer, Tentative, Accept, Decline or
 * NoResponseReceived, into an element or attribute the caller has opened; other values throw.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ResponseTypeWriter
	{
		public static void WriteResponseType(XmlWriter writer, ResponseTypeType value)
		{
			ResponseTypeType responseTypeType = value;
			switch (responseTypeType)
			{
			// Unknown is a valid input that writes the text Unknown; only values with no case here
			// reach the throw.
			case ResponseTypeType.Unknown:
				writer.WriteValue("Unknown");
				return;
			case ResponseTypeType.Organizer:
				writer.WriteValue("Organizer");
				return;
			case ResponseTypeType.Tentative:
				writer.WriteValue("Tentative");
				return;
			case ResponseTypeType.Accept:
				writer.WriteValue("Accept");
				return;
			case ResponseTypeType.Decline:
				writer.WriteValue("Decline");
				return;
			case ResponseTypeType.NoResponseReceived:
				writer.WriteValue("NoResponseReceived");
				return;
			default:
				throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
			}
		}
	}
}
