/*
 * Uses the same layout as the accept message, but for a service request. The name is parsed from a
 * buffer or supplied by the caller, stored read-only, and written back as a single string.
 */
using System;
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Protocols.Ssh.Packets
{
	internal class ServiceRequestPacket : SshMessage
	{
		private readonly string serviceName;

		public string ServiceName
		{
			get
			{
				return this.serviceName;
			}
		}

		public ServiceRequestPacket(global::FileSystem.ByteBuffer buffer) : base(MessageType.ServiceRequest)
		{
			try
			{
				// The body is only the service name string.
				this.serviceName = buffer.ReadString();
			}
			catch (Exception exception)
			{
				SshException sshException = new SshException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
				throw sshException;
			}
		}

		public ServiceRequestPacket(string serviceName) : base(MessageType.ServiceRequest)
		{
			// The name is stored as given with no check, and WriteTo later passes it unchanged to
			// WriteString.
			this.serviceName = serviceName;
		}

		protected override void WriteTo(global::FileSystem.ByteBuffer buffer)
		{
			buffer.WriteString(this.serviceName);
		}
	}
}
