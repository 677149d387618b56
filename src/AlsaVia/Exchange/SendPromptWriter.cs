/*
 * Writes a send prompt setting, None, Send or VotingOption, as text on an XmlWriter; any other
 * value throws ArgumentOutOfRangeException before the writer is used.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class SendPromptWriter
	{
		public static void WriteSendPrompt(XmlWriter writer, SendPromptType value)
		{
			SendPromptType sendPromptType = value;
			switch (sendPromptType)
			{
			case SendPromptType.None:
				writer.WriteValue("None");
				return;
			case SendPromptType.Send:
				writer.WriteValue("Send");
				return;
			case SendPromptType.VotingOption:
				writer.WriteValue("VotingOption");
				return;
			default:
				throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
			}
		}
	}
}
