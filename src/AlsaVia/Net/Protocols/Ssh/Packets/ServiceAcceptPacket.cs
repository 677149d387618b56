/*
 * Holds the single service name of a service accept message, read from a buffer or given directly.
 * WriteTo writes it back as one string, so parsing and writing mirror each other.
 */
using System;
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Protocols.Ssh.Packets
{
	internal class ServiceAcceptPacket : SshMessage
	{
		private readonly string serviceName;

		public string ServiceName
		{
			get
			{
				return this.serviceName;
			}
		}

		public ServiceAcceptPacket(global::FileSystem.ByteBuffer buffer) : base(MessageType.ServiceAccept)
		{
			try
			{
				// The body is only the accepted service name string.
				this.serviceName = buffer.ReadString();
			}
			catch (Exception exception)
			{
				// Read failures, such as a truncated string, surface as a protocol-error
				// SshException wrapping the cause.
				SshException sshException = new SshException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
				throw sshException;
			}
		}

		public ServiceAcceptPacket(string serviceName) : base(MessageType.ServiceAccept)
		{
			this.serviceName = serviceName;
		}

		protected override void WriteTo(global::FileSystem.ByteBuffer buffer)
		{
			buffer.WriteString(this.serviceName);
		}
	}
}
