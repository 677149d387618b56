/*
 * Parses an SFTP attributes reply from a byte range: it checks the type byte, then reads the
 * request id and an attribute block whose layout depends on the protocol version passed in.
 */
using System;
using System.Globalization;
using System.Text;
using AlsaVia.Net;

internal class SftpAttrsReply : SftpPacket {
	private uint requestId;
	private SftpAttributes attributes;
	public uint RequestId {
		get {
			return requestId;
		}
	}
	public SftpAttributes Attributes {
		get {
			return attributes;
		}
	}
	public  SftpAttrsReply(Byte[] buffer, int offset, int count, Encoding encoding, int version) {
		SftpPacketReader reader = new SftpPacketReader(buffer, offset, count, encoding);
		byte type = reader.ReadByte();
		// Any other leading type byte is rejected before further fields are read.
		if (type != (byte)SftpPacketType.Attrs)
			throw new InvalidOperationException("Invalid message.");
		requestId = reader.ReadUInt32();
		attributes = new SftpAttributes(reader, version);
	}
	public override string ToString() {
		return String.Format(CultureInfo.InvariantCulture, "SSH_FXP_ATTRS ({0})", requestId);
	}
}
