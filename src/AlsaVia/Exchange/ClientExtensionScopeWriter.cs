/*
 * Maps a client extension scope to one of four literal strings, None, User, Organization or
 * Default, and writes it as text through XmlWriter.WriteValue; unmatched values throw.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ClientExtensionScopeWriter
	{
		public static void WriteClientExtensionScope(XmlWriter writer, ClientExtensionScopeType value)
		{
			ClientExtensionScopeType clientExtensionScopeType = value;
			switch (clientExtensionScopeType)
			{
			case ClientExtensionScopeType.None:
				writer.WriteValue("None");
				return;
			case ClientExtensionScopeType.User:
				writer.WriteValue("User");
				return;
			case ClientExtensionScopeType.Organization:
				writer.WriteValue("Organization");
				return;
			case ClientExtensionScopeType.Default:
				writer.WriteValue("Default");
				return;
			default:
				// The exception names the parameter value and puts the rejected value into its
				// message through string.Format.
				throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
			}
		}
	}
}
