/*
 * A message of type 5 that names a service. It is built for sending or parsed from received bytes,
 * and Serialize writes the type byte followed by the name.
 */
using System.Globalization;
using System.Text;

namespace AlsaVia.Net
{
	internal class ServiceRequestPacket : SshPacket
	{
		public ServiceRequestPacket(string serviceName)
		{
			this.serviceName = serviceName;
		}

		public ServiceRequestPacket(byte[] data, int offset, int count, Encoding encoding)
		{
			SshPacketReader reader = new SshPacketReader(data, offset, count, encoding);
			byte messageType = reader.ReadByte();
			if ((int)messageType != 5)
			{
				throw new SshException(ZlibReturnCode.StreamError, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", new object[]
				{
					messageType
				}));
			}
			// After the type byte the message holds only one string, the service name.
			this.serviceName = reader.ReadString();
		}

		public override void Serialize(EncodingStream stream)
		{
			SshPacket.WriteByte(stream, 5);
			SshPacket.WriteString(stream, this.serviceName);
		}

		private string serviceName;
	}
}
