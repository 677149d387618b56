/*
 * Writes a lobby bypass setting, Disabled or EnabledForGatewayParticipants, as text on an
 * XmlWriter; a value equal to neither throws before the writer is used.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class LobbyBypassWriter
	{
		public static void WriteLobbyBypass(XmlWriter writer, LobbyBypassType value)
		{
			LobbyBypassType lobbyBypassType = value;
			if (lobbyBypassType != LobbyBypassType.Disabled)
			{
				if (lobbyBypassType != LobbyBypassType.EnabledForGatewayParticipants)
				{
					throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
				}
				writer.WriteValue("EnabledForGatewayParticipants");
				return;
			}
			else
			{
				writer.WriteValue("Disabled");
				return;
			}
		}
	}
}
