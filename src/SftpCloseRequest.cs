/*
 * Builds an SFTP close request for a file handle and serializes its type byte, request id and
 * handle, in that order, to a packet writer.
 */
using System;
using System.Globalization;
using AlsaVia;

internal class SftpCloseRequest : SftpPacket {
	private uint requestId;
	private Byte[] handle;
	public override void Write(SftpPacketWriter writer) {
		SftpPacket.Write(writer, (byte)SftpPacketType.Close);
		SftpPacket.Write(writer, requestId);
		SftpPacket.Write(writer, handle, false);
	}
	public  SftpCloseRequest(uint requestId, Byte[] handle) {
		this.requestId = requestId;
		this.handle = handle;
	}
	public override string ToString() {
		// Shows the handle as hex in the diagnostic text.
		return String.Format(CultureInfo.InvariantCulture, "SSH_FXP_CLOSE ({0}, 0x{1})", requestId, ToHexString(handle));
	}
}
