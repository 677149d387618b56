/*
 * Builds the SFTP close request for a handle. WriteContents emits type byte 4, the request id and
 * the handle bytes in that order.
 */
using AlsaVia.FileSystem;
using System.Globalization;

namespace AlsaVia.Net
{
	internal class CloseRequest : BinarySerializable
	{
		public CloseRequest(uint requestId, byte[] handle)
		{
			this.requestId = requestId;
			// The handle array is stored by reference, so changes to the caller's array appear in
			// the written packet.
			this.handle = handle;
		}

		public override void WriteContents(PacketWriter writer)
		{
			BinarySerializable.WriteByte(writer, 4);
			BinarySerializable.WriteUInt32(writer, requestId);
			BinarySerializable.WriteBytes(writer, handle, false);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "SSH_FXP_CLOSE ({0}, 0x{1})", new object[]
			{
				requestId,
				BinarySerializable.ToHexStringTrimmed(handle)
			});
		}

		private readonly uint requestId;

		private readonly byte[] handle;
	}
}
