/*
 * Builds, encodes and parses ClientHello handshake messages. The built message takes a version and
 * a cipher-suite bit mask, selects matching suite IDs from HelloMessage.CipherSuiteIDs and adds
 * optional server-name and fixed-byte extensions. Encode writes exactly the bytes that Length
 * counts, in the same order. A received hello is parsed in one of two layouts, chosen by the
 * second buffer byte, and both fill the same fields; extensions are never read back.
 */
namespace AlsaVia.Net
{
	using System;
	using System.Text;
	using System.Collections;

	internal class ClientHello : HelloMessage
	{
		private int clientVersion;
		private byte[] clientRandom;
		private byte[] sessionID;
		private byte[] cipherSuites;
		private byte[] compressionMethods;
		private byte[] extensions;
		private byte[] extServerNames;

		/// <summary>
		/// length is taken to span the whole message from offset, header included, and sets the end
		/// that CheckBounds tests against.
		/// </summary>
		public ClientHello(byte[] dataBuffer, int offset, int length) : base(HandshakeType.Deflate)
		{
			// A second byte of 2 or more routes the buffer to Init's 9-byte-header layout rather
			// than the layout below.
			if (dataBuffer[offset + 1] >= 2)
			{
				Init(dataBuffer, offset, length);
				return;
			}
			if (length < 37)
			{
				throw new TlsException(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "ClientHello"));
			}
			int end = offset + length;
			int num = 38 + offset;
			// dataBuffer[38 + offset] is the session ID length; values above 32 are rejected.
			if (dataBuffer[num] >= 0 && dataBuffer[num] <= 32)
			{
				// Header 4 + version 2 + random 32 + three length fields 4 = 42 fixed bytes, so a
				// 32-byte session ID requires length of at least 74.
				num = length - dataBuffer[num] - 42;
				if (num >= 0)
				{
					this.clientVersion = ((int)dataBuffer[offset + 4] << 8) + (int)dataBuffer[offset + 5];
					this.clientRandom = new byte[32];
					Array.Copy(dataBuffer, offset + 6, this.clientRandom, 0, 32);
					offset += 38;
					int num2 = (int)dataBuffer[offset];
					this.sessionID = new byte[num2];
					offset++;
					if (num2 > 0)
					{
						Array.Copy(dataBuffer, offset, this.sessionID, 0, num2);
						offset += num2;
					}
					CheckBounds(offset, 2, end);
					num2 = ((int)dataBuffer[offset] << 8) + (int)dataBuffer[offset + 1];
					offset += 2;
					CheckBounds(offset, num2, end);
					this.cipherSuites = new byte[num2];
					if (num2 > 0)
					{
						Array.Copy(dataBuffer, offset, this.cipherSuites, 0, num2);
						offset += num2;
					}
					CheckBounds(offset, 1, end);
					num2 = (int)dataBuffer[offset];
					offset++;
					CheckBounds(offset, num2, end);
					this.compressionMethods = new byte[num2];
					if (num2 > 0)
					{
						Array.Copy(dataBuffer, offset, this.compressionMethods, 0, num2);
						offset += num2;
					}
					// Any bytes after the compression methods, such as extensions, are left
					// unread.
					return;
				}
			}
			throw new TlsException(AlertDescription.DecodeError, "Message with invalid SessionID.");
		}

		public ClientHello(TlsProtocol clientVersion, TlsCipherSuite cipherSuitesID, byte[] sessionID, int renegotiationSCSV, string serverName) : base(HandshakeType.Deflate)
		{
			this.clientVersion = (int)clientVersion;
			// The first 4 bytes of the random hold the low 32 bits of the current UTC seconds
			// since 1970, big-endian; the other 28 are random.
			TimeSpan timeSpan = DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1);
			long num = (long)timeSpan.TotalSeconds;
			this.clientRandom = new byte[32];
			this.clientRandom[0] = (byte)((num >> 24) & 0xff);
			this.clientRandom[1] = (byte)((num >> 16) & 0xff);
			this.clientRandom[2] = (byte)((num >> 8) & 0xff);
			this.clientRandom[3] = (byte)(num & 0xff);
			AlsaVia.Helpers.RandomGenerator.FillRandom(this.clientRandom, 4, 28);
			if (sessionID == null)
			{
				this.sessionID = new byte[0];
			}
			else
			{
				this.sessionID = sessionID;
			}
			ArrayList arrayList = new ArrayList();
			// CipherSuiteIDs holds pairs of a mask bit and a 16-bit suite ID; a suite is added
			// when its bit is set in cipherSuitesID, but never the renegotiationSCSV value.
			for (int i = 0; i < HelloMessage.CipherSuiteIDs.Length; i += 2)
			{
				long num2 = HelloMessage.CipherSuiteIDs[i];
				int num3 = (int)HelloMessage.CipherSuiteIDs[i + 1];
				if (num3 != renegotiationSCSV && ((long)cipherSuitesID & num2) != 0L)
				{
					arrayList.Add((byte)(num3 >> 8));
					arrayList.Add((byte)(num3 & 0xff));
				}
			}
			// Inserting the low byte first and then the high byte at index 0 leaves
			// renegotiationSCSV as the first suite, high byte first; a negative value omits it.
			if (renegotiationSCSV >= 0)
			{
				arrayList.Insert(0, (byte)(renegotiationSCSV & 0xff));
				arrayList.Insert(0, (byte)(renegotiationSCSV >> 8));
			}
			this.cipherSuites = (byte[])arrayList.ToArray(typeof(byte));
			// A single zero byte: one compression method entry.
			byte[] array = new byte[1];
			this.compressionMethods = array;
			// Extensions are only added for versions of 769 or more, and the fixed extension bytes
			// only from 770.
			if ((int)clientVersion >= 769)
			{
				if (this.clientVersion >= 770)
				{
					this.extensions = new byte[] { 6, 1, 5, 1, 4, 1, 2, 1, 2, 2 };
				}
				if (!string.IsNullOrEmpty(serverName))
				{
					this.extServerNames = CharMap.ASCII.GetBytes(serverName);
				}
			}
		}

		public override int Length
		{
			get
			{
				// The 2-byte extensions length appears only when some extension exists. Example:
				// empty session ID, 4 suite bytes, 1 compression byte and no extensions give 42 +
				// 4 + 1 = 47.
				return 42 + this.sessionID.Length + this.cipherSuites.Length + this.compressionMethods.Length + ((this.extensions != null || this.extServerNames != null) ? 2 : 0) + ((this.extensions == null) ? 0 : (this.extensions.Length + 6)) + ((this.extServerNames == null) ? 0 : (this.extServerNames.Length + 9));
			}
		}

		public int ClientVersion
		{
			get
			{
				return this.clientVersion;
			}
		}

		public byte[] Random
		{
			get
			{
				return this.clientRandom;
			}
		}

		public byte[] SessionId
		{
			get
			{
				return this.sessionID;
			}
		}

		public byte[] CompressionMethods
		{
			get
			{
				return this.compressionMethods;
			}
		}

		public byte[] CipherSuites
		{
			get
			{
				return this.cipherSuites;
			}
		}

		public override void Encode(byte[] dataBuffer, int offset)
		{
			// base.Encode writes the 4-byte handshake header, so the version goes at offset + 4.
			base.Encode(dataBuffer, offset);
			dataBuffer[4 + offset] = (byte)((this.clientVersion >> 8) & 0xff);
			dataBuffer[5 + offset] = (byte)(this.clientVersion & 0xff);
			offset += 6;
			this.clientRandom.CopyTo(dataBuffer, offset);
			offset += this.clientRandom.Length;
			// Session ID and compression lengths are written as one byte, and the cipher-suite
			// length as two.
			dataBuffer[offset] = (byte)this.sessionID.Length;
			this.sessionID.CopyTo(dataBuffer, 1 + offset);
			offset += 1 + this.sessionID.Length;
			dataBuffer[offset] = (byte)(this.cipherSuites.Length >> 8);
			dataBuffer[1 + offset] = (byte)(this.cipherSuites.Length & 0xff);
			this.cipherSuites.CopyTo(dataBuffer, 2 + offset);
			offset += 2 + this.cipherSuites.Length;
			dataBuffer[offset] = (byte)this.compressionMethods.Length;
			this.compressionMethods.CopyTo(dataBuffer, 1 + offset);
			offset += 1 + this.compressionMethods.Length;
			if (this.extServerNames != null || this.extensions != null)
			{
				// Must match the extension terms in Length, or the declared size and the written
				// bytes disagree.
				int num = ((this.extensions == null) ? 0 : (this.extensions.Length + 6)) + ((this.extServerNames == null) ? 0 : (this.extServerNames.Length + 9));
				dataBuffer[offset] = (byte)(num >> 8);
				dataBuffer[1 + offset] = (byte)(num & 0xff);
				offset += 2;
			}
			if (this.extServerNames != null)
			{
				int num2 = this.extServerNames.Length;
				// Extension type 0, its length (name + 5), list length (name + 3), name type 0 and
				// name length make the 9 bytes counted per server name.
				dataBuffer[offset] = 0;
				dataBuffer[1 + offset] = 0;
				dataBuffer[2 + offset] = (byte)((num2 + 5) >> 8);
				dataBuffer[3 + offset] = (byte)((num2 + 5) & 0xff);
				dataBuffer[4 + offset] = (byte)((num2 + 3) >> 8);
				dataBuffer[5 + offset] = (byte)((num2 + 3) & 0xff);
				dataBuffer[6 + offset] = 0;
				dataBuffer[7 + offset] = (byte)(num2 >> 8);
				dataBuffer[8 + offset] = (byte)(num2 & 0xff);
				this.extServerNames.CopyTo(dataBuffer, 9 + offset);
				offset += 9 + this.extServerNames.Length;
			}
			if (this.extensions != null)
			{
				int num3 = this.extensions.Length;
				// Extension type 13, then its length (data + 2), then a 2-byte inner length and
				// the fixed bytes: 6 bytes of overhead.
				dataBuffer[offset] = 0;
				dataBuffer[1 + offset] = 13;
				dataBuffer[2 + offset] = (byte)((num3 + 2) >> 8);
				dataBuffer[3 + offset] = (byte)((num3 + 2) & 0xff);
				dataBuffer[4 + offset] = (byte)(num3 >> 8);
				dataBuffer[5 + offset] = (byte)(num3 & 0xff);
				this.extensions.CopyTo(dataBuffer, 6 + offset);
				offset += 6 + this.extensions.Length;
			}
		}

		private static void CheckBounds(int position, int count, int end)
		{
			// A negative count also fails, so a corrupt length can never move the read position
			// backwards.
			if (count < 0 || position + count > end)
			{
				throw new TlsException(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "ClientHello"));
			}
		}

		/// <summary>
		/// Reads a 9-byte header: version at bytes 1–2, then three 16-bit lengths for the suite
		/// entries, the session ID and the random, followed by those three fields in that order.
		/// </summary>
		private void Init(byte[] dataBuffer, int offset, int length)
		{
			int end = offset + length;
			CheckBounds(offset, 9, end);
			this.clientVersion = ((int)dataBuffer[offset + 1] << 8) + (int)dataBuffer[offset + 2];
			int num = ((int)dataBuffer[offset + 3] << 8) + (int)dataBuffer[offset + 4];
			int num2 = ((int)dataBuffer[offset + 5] << 8) + (int)dataBuffer[offset + 6];
			int num3 = ((int)dataBuffer[offset + 7] << 8) + (int)dataBuffer[offset + 8];
			ArrayList arrayList = new ArrayList();
			int i = offset + 9;
			// Suite entries are 3 bytes each; only entries whose first byte is zero are kept, as
			// their last two bytes.
			for (int j = 0; j < num; j += 3)
			{
				CheckBounds(i, 3, end);
				if (dataBuffer[i] == 0)
				{
					arrayList.Add(dataBuffer[i + 1]);
					arrayList.Add(dataBuffer[i + 2]);
				}
				i += 3;
			}
			this.cipherSuites = (byte[])arrayList.ToArray(typeof(byte));
			CheckBounds(i, num2, end);
			this.sessionID = new byte[num2];
			Array.Copy(dataBuffer, i, this.sessionID, 0, num2);
			i += num2;
			CheckBounds(i, num3, end);
			this.clientRandom = new byte[32];
			// A short random is right-aligned with leading zeros, so 16 bytes fill positions
			// 16–31; a longer one keeps only its last 32 bytes.
			if (num3 > 0)
			{
				if (num3 <= 32)
				{
					Array.Copy(dataBuffer, i, this.clientRandom, 32 - num3, num3);
				}
				else
				{
					Array.Copy(dataBuffer, i + num3 - 32, this.clientRandom, 0, 32);
				}
			}
			i += num3;
			// This layout carries no compression methods, so the list is left empty instead of
			// null.
			this.compressionMethods = new byte[0];
		}
	}
}
