using System;
using System.Buffers.Binary;

namespace AlsaVia.Net
{
	/// <summary>
	/// The 48-byte NTP header (RFC 5905, section 7.3) in network byte order, and the local time the
	/// packet arrived, which the header does not carry.
	/// </summary>
	internal class NtpPacket
	{
		private readonly byte[] bytes = new byte[48];

		private NtpTimestamp destinationTimestamp;

		public NtpPacket()
		{
		}

		public NtpPacket(NtpMode mode, byte versionNumber, NtpTimestamp transmitTimestamp)
		{
			// Leap indicator (0) in bits 7-6, version in bits 5-3, mode in bits 2-0.
			bytes[0] = (byte)((versionNumber << 3) | (byte)mode);
			BinaryPrimitives.WriteUInt64BigEndian(bytes.AsSpan(40), transmitTimestamp.Value);
		}

		public byte[] Bytes
		{
			get { return bytes; }
		}

		public NtpMode Mode
		{
			get { return (NtpMode)(bytes[0] & 7); }
		}

		public int Stratum
		{
			get { return bytes[1]; }
		}

		/// <summary>
		/// T1: the client's transmit time, which the server copies back.
		/// </summary>
		public NtpTimestamp OriginateTimestamp
		{
			get { return ReadTimestamp(24); }
		}

		/// <summary>
		/// T2: when the server received the request.
		/// </summary>
		public NtpTimestamp ReceiveTimestamp
		{
			get { return ReadTimestamp(32); }
		}

		/// <summary>
		/// T3: when the server sent the reply.
		/// </summary>
		public NtpTimestamp TransmitTimestamp
		{
			get { return ReadTimestamp(40); }
		}

		/// <summary>
		/// T4: when the reply arrived here.
		/// </summary>
		public NtpTimestamp DestinationTimestamp
		{
			get { return destinationTimestamp; }
		}

		public void SetDestinationTimestamp(NtpTimestamp timestamp)
		{
			destinationTimestamp = timestamp;
		}

		private NtpTimestamp ReadTimestamp(int offset)
		{
			return new NtpTimestamp(BinaryPrimitives.ReadUInt64BigEndian(bytes.AsSpan(offset)));
		}
	}
}
