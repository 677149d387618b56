using System;

namespace AlsaVia.Net
{
	/// <summary>
	/// A server's reply. Offset and delay come from its four timestamps as RFC 5905 gives them:
	/// offset = ((T2 - T1) + (T3 - T4)) / 2, delay = (T4 - T1) - (T3 - T2).
	/// </summary>
	public class NtpResponse
	{
		private readonly NtpPacket packet;

		internal NtpResponse(NtpPacket packet)
		{
			this.packet = packet;
		}

		/// <summary>
		/// How far the local clock is behind the server's: add it to the local time.
		/// </summary>
		public NtpTimestampDifference TimeOffset
		{
			get
			{
				long sent = (packet.ReceiveTimestamp - packet.OriginateTimestamp).Value;
				long received = (packet.TransmitTimestamp - packet.DestinationTimestamp).Value;
				return new NtpTimestampDifference(sent / 2 + received / 2);
			}
		}

		/// <summary>
		/// The time the request and the reply spent on the network.
		/// </summary>
		public NtpTimestampDifference RoundTripDelay
		{
			get
			{
				return new NtpTimestampDifference((packet.DestinationTimestamp - packet.OriginateTimestamp).Value - (packet.TransmitTimestamp - packet.ReceiveTimestamp).Value);
			}
		}
	}
}
