/*
 * Defines SSH protocol messages, each of which either parses a received packet payload, builds one
 * to send, or does both. Every parsing constructor follows one pattern. It wraps the buffer slice
 * in an SshPacketReader, reads the first byte as the message code, throws an SshException with
 * ProtocolError when that code differs from the expected one, and then reads its fields strictly
 * in wire order. Sending classes override Write, emit their code byte through the SshPacket static
 * helpers, and then write their fields in the same order a reader expects. The classes share no
 * state; each object holds only the fields of its own message.
 */
using AlsaVia.Net;
using AlsaVia.Security;
using AlsaVia.Util;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text;
namespace AlsaVia.Net
{
	/// <summary>
	/// Carries no fields, so both directions consist of the single code byte 21, and the parsing
	/// constructor checks that byte without reading anything after it.
	/// </summary>
	internal class NewKeysMessage : SshPacket
	{
		public NewKeysMessage()
		{
		}

		public NewKeysMessage(byte[] buffer, int offset, int count, Encoding encoding)
		{
			SshPacketReader reader = new SshPacketReader(buffer, offset, count, encoding);
			byte code = reader.method_1();
			bool unexpected = code != 21;
			if (unexpected)
			{
				throw new SshException(SshErrorReason.ProtocolError, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", new object[]
				{
					code
				}));
			}
		}

		public override void Write(PacketStream stream)
		{
			SshPacket.smethod_0(stream, 21);
		}
	}

	/// <summary>
	/// Sends code 30 followed by one length-prefixed field holding the caller's array. The array
	/// reference is stored as given, so any change the caller makes to it before Write runs shows
	/// up on the wire.
	/// </summary>
	internal class KexInitMessage : SshPacket
	{
		private byte[] payload;

		public KexInitMessage(byte[] value)
		{
			payload = value;
		}

		public override void Write(PacketStream stream)
		{
			SshPacket.smethod_0(stream, 30);
			SshPacket.smethod_5(stream, payload, false);
		}

		/// <summary>
		/// Protected so that KexReplyMessage can send the same stored payload under a different
		/// code.
		/// </summary>
		protected byte[] GetPayload()
		{
			return payload;
		}
	}

	/// <summary>
	/// Parses a reply made of three length-prefixed fields: the public key blob, a value stored as
	/// hostKey, and the signature. The protected constructor takes the expected code so that
	/// HostKeyInfoResponseMessage can reuse this layout under KexDhGexReply.
	/// </summary>
	internal class HostKeyInfoMessage : SshPacket
	{
		private byte[] publicKey;

		private byte[] hostKey;

		private byte[] signature;

		protected HostKeyInfoMessage(byte[] buffer, int offset, int count, SshMessageCode expectedCode, Encoding encoding)
		{
			SshPacketReader reader = new SshPacketReader(buffer, offset, count, encoding);
			byte code = reader.method_1();
			bool unexpected = code != (byte)expectedCode;
			if (unexpected)
			{
				throw new SshException(SshErrorReason.ProtocolError, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", new object[]
				{
					code
				}));
			}
			// These three reads must stay in this order. All three are plain byte strings, so
			// swapping them would mislabel the fields without raising any error.
			publicKey = reader.method_7();
			hostKey = reader.method_7();
			signature = reader.method_7();
		}

		/// <summary>
		/// The public constructor fixes the expected code to SshMessageCode.KexDhReply.
		/// </summary>
		public HostKeyInfoMessage(byte[] buffer, int offset, int count, Encoding encoding) : this(buffer, offset, count, SshMessageCode.KexDhReply, encoding)
		{
		}

		public byte[] GetHostKey()
		{
			return hostKey;
		}

		public byte[] GetSignature()
		{
			// A 40-byte signature is a bare DSS signature blob (two 20-byte values) with no
			// algorithm name; when the host key is ssh-dss it is rewrapped below as a string name
			// followed by the blob, so callers always get the framed form.
			if (signature.Length == 40)
			{
				// The public key blob starts with its algorithm name as a string, and that name is
				// read here to decide whether the bare signature needs rewrapping.
				SshPacketReader reader = new SshPacketReader(publicKey, 0, publicKey.Length, CharMap.ASCII);
				string text = reader.method_8();
				bool isDss = text == "ssh-dss";
				if (isDss)
				{
					PacketStream stream = new PacketStream(CharMap.ASCII);
					SshPacket.smethod_8(stream, text);
					SshPacket.smethod_5(stream, signature, false);
					return stream.ToArray();
				}
			}
			// Signatures of any other length, or from non-DSS keys, are returned unchanged.
			return signature;
		}

		public byte[] GetPublicKey()
		{
			return publicKey;
		}
	}

	/// <summary>
	/// Keeps the inherited payload and its single length-prefixed layout, but Write sends code 32
	/// instead of 30.
	/// </summary>
	internal class KexReplyMessage : KexInitMessage
	{
		public KexReplyMessage(byte[] value) : base(value)
		{
		}

		public override void Write(PacketStream stream)
		{
			SshPacket.smethod_0(stream, 32);
			byte[] array = GetPayload();
			SshPacket.smethod_5(stream, array, false);
		}
	}

	/// <summary>
	/// Sends code 34 followed by three 32-bit values in min, preferred, max order. Each int is cast
	/// to uint, so a negative argument such as -1 goes out as 4294967295.
	/// </summary>
	internal class GroupParametersMessage : SshPacket
	{
		private readonly int minBits;

		private readonly int preferredBits;

		private readonly int maxBits;

		public GroupParametersMessage(int min, int preferred, int max)
		{
			minBits = min;
			preferredBits = preferred;
			maxBits = max;
		}

		public override void Write(PacketStream stream)
		{
			SshPacket.smethod_0(stream, 34);
			SshPacket.smethod_2(stream, (uint)minBits);
			SshPacket.smethod_2(stream, (uint)preferredBits);
			SshPacket.smethod_2(stream, (uint)maxBits);
		}
	}

	/// <summary>
	/// Sends code 30 with only the preferred size. KexInitMessage uses the same code, so the class
	/// the caller builds decides which layout is sent.
	/// </summary>
	internal class GroupRequestMessage : SshPacket
	{
		private readonly int preferredBits;

		public GroupRequestMessage(int bits)
		{
			preferredBits = bits;
		}

		public override void Write(PacketStream stream)
		{
			SshPacket.smethod_0(stream, 30);
			SshPacket.smethod_2(stream, (uint)preferredBits);
		}
	}

	/// <summary>
	/// Parses code 31 with only two length-prefixed fields. No public key field is read, so the
	/// first field is stored as hostKey and the second as the signature.
	/// </summary>
	internal class KexDhReplyMessage : SshPacket
	{
		private readonly byte[] hostKey;

		private readonly byte[] signature;

		public KexDhReplyMessage(byte[] buffer, int offset, int count, Encoding encoding)
		{
			SshPacketReader reader = new SshPacketReader(buffer, offset, count, encoding);
			byte code = reader.method_1();
			bool unexpected = code != 31;
			if (unexpected)
			{
				throw new SshException(SshErrorReason.ProtocolError, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", new object[]
				{
					code
				}));
			}
			hostKey = reader.method_7();
			signature = reader.method_7();
		}

		public byte[] GetHostKey()
		{
			return hostKey;
		}

		public byte[] GetSignature()
		{
			return signature;
		}
	}

	/// <summary>
	/// Changes only the expected code, to KexDhGexReply. It inherits the three-field layout and the
	/// DSS rewrap in GetSignature.
	/// </summary>
	internal class HostKeyInfoResponseMessage : HostKeyInfoMessage
	{
		public HostKeyInfoResponseMessage(byte[] buffer, int offset, int count, Encoding encoding) : base(buffer, offset, count, SshMessageCode.KexDhGexReply, encoding)
		{
		}
	}

	/// <summary>
	/// Builds a sign-in request. Each constructor prepares the method-specific fields as framed
	/// bytes in methodData, and Write appends them after the common header. The "none" form leaves
	/// methodData null, so only the header is sent.
	/// </summary>
	internal class UserAuthRequestMessage : SshPacket
	{
		private string userName;

		private string serviceName;

		private string methodName;

		private byte[] methodData;

		private UserAuthRequestMessage()
		{
		}

		public UserAuthRequestMessage(string service, string user)
		{
			serviceName = service;
			userName = user;
			methodName = "none";
		}

		public UserAuthRequestMessage(string service, string user, string password, Encoding encoding) : this(service, user)
		{
			methodName = "password";
			// The password is encoded with the caller's encoding, while the keyboard-interactive
			// and publickey forms here use ASCII.
			PacketStream stream = new PacketStream(encoding);
			// The false flag marks a plain password attempt. The change-password constructor below
			// writes true, then the old password, then the new one.
			SshPacket.smethod_1(stream, false);
			SshPacket.smethod_8(stream, password);
			methodData = stream.ToArray();
		}

		public UserAuthRequestMessage(string service, string user, string oldPassword, string newPassword, Encoding encoding) : this(service, user)
		{
			methodName = "password";
			PacketStream stream = new PacketStream(encoding);
			SshPacket.smethod_1(stream, true);
			SshPacket.smethod_8(stream, oldPassword);
			SshPacket.smethod_8(stream, newPassword);
			methodData = stream.ToArray();
		}

		public UserAuthRequestMessage(string service, string user, string[] submethods) : this(service, user)
		{
			methodName = "keyboard-interactive";
			PacketStream stream = new PacketStream(CharMap.ASCII);
			// The first field written is the empty language tag; the submethod list follows it.
			SshPacket.smethod_8(stream, "");
			SshPacket.smethod_7(stream, submethods);
			methodData = stream.ToArray();
		}

		public UserAuthRequestMessage(string service, string user, byte[] sessionId, SshPrivateKey privateKey, bool sign, bool signOption) : this(service, user)
		{
			methodName = "publickey";
			PacketStream stream = new PacketStream(CharMap.ASCII);
			// When sign is false, only the flag, algorithm name and public key are sent, with no
			// signature. This asks whether the key would be accepted before any proof is given.
			SshPacket.smethod_1(stream, sign);
			SshPacket.smethod_8(stream, privateKey.KeyAlgorithmId);
			SshPacket.smethod_5(stream, privateKey.GetPublicKey(), false);
			// When signing, the signed data is the session identifier, then the same request
			// header that Write emits (code 50, user, service, method), then the flag, algorithm
			// name and public key already written to stream; changing the order or any field here
			// makes the signature fail to verify.
			if (sign)
			{
				// Snapshot taken before the signature is appended, so only the flag, algorithm and
				// key are hashed.
				byte[] array = stream.ToArray();
				IHashTransform hashTransform = new HashingAlgorithm(HashingAlgorithmId.Sha1).CreateTransform();
				PacketStream stream2 = new PacketStream(CharMap.ASCII);
				// The session identifier goes in as a length-prefixed field, so the hashed data
				// begins with its length followed by its bytes.
				SshPacket.smethod_5(stream2, sessionId, false);
				SshPacket.smethod_0(stream2, 50);
				SshPacket.smethod_8(stream2, userName);
				SshPacket.smethod_8(stream2, serviceName);
				SshPacket.smethod_8(stream2, methodName);
				byte[] array2 = stream2.ToArray();
				// The header bytes are processed before the snapshot of stream so that the hash
				// input follows the wire order of the request.
				hashTransform.Process(array2, 0, array2.Length);
				hashTransform.Process(array, 0, array.Length);
				// The hash is always SHA-1 here, whatever the key algorithm.
				byte[] signature = privateKey.method_5(hashTransform.GetHash(), signOption, SignatureHashAlgorithm.SHA1);
				SshPacket.smethod_5(stream, signature, false);
			}
			methodData = stream.ToArray();
		}

		public override void Write(PacketStream stream)
		{
			SshPacket.smethod_0(stream, 50);
			SshPacket.smethod_8(stream, userName);
			SshPacket.smethod_8(stream, serviceName);
			SshPacket.smethod_8(stream, methodName);
			bool hasData = methodData != null;
			if (hasData)
			{
				// The method data is appended as raw bytes rather than a length-prefixed string,
				// because it already holds its own framed fields.
				SshPacket.smethod_5(stream, methodData, true);
			}
		}

		public static UserAuthRequestMessage CreateGssapi(string service, string user, string[] mechanisms)
		{
			// Uses the private constructor and sets each field directly, so methodName is
			// gssapi-with-mic from the start and never takes the "none" default.
			UserAuthRequestMessage message = new UserAuthRequestMessage();
			message.serviceName = service;
			message.userName = user;
			message.methodName = "gssapi-with-mic";
			PacketStream stream = new PacketStream(CharMap.ASCII);
			// Each mechanism is written as a DER-encoded identifier: tag 6, a one-byte length,
			// then the encoded bytes, all inside a length-prefixed string whose length is the
			// encoded size plus 2. For a 9-byte encoding the prefix is 11.
			SshPacket.smethod_2(stream, (uint)mechanisms.Length);
			foreach (string text in mechanisms)
			{
				byte[] array = new ObjectIdentifier(text).ToArray();
				SshPacket.smethod_2(stream, (uint)(array.Length + 2));
				SshPacket.smethod_0(stream, 6);
				// The length is cast to a byte, so this encoding assumes identifier bodies shorter
				// than 128 bytes.
				SshPacket.smethod_0(stream, (byte)array.Length);
				SshPacket.smethod_5(stream, array, true);
			}
			message.methodData = stream.ToArray();
			return message;
		}
	}

	/// <summary>
	/// Parses code 53, which holds the banner text followed by a language tag.
	/// </summary>
	internal class AuthBannerMessage : SshPacket
	{
		private string banner;

		public AuthBannerMessage(byte[] buffer, int offset, int count, Encoding encoding)
		{
			SshPacketReader reader = new SshPacketReader(buffer, offset, count, encoding);
			byte code = reader.method_1();
			bool unexpected = code != 53;
			if (unexpected)
			{
				throw new SshException(SshErrorReason.ProtocolError, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", new object[]
				{
					code
				}));
			}
			// The banner is decoded with the encoding passed to the constructor before the
			// character filter below runs.
			string text = reader.method_8();
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				// Control characters other than newline, and DEL, are replaced by spaces so the
				// banner cannot carry terminal control sequences to the display.
				bool printable = (c >= ' ' && c != '\u007f') || c == '\n';
				if (printable)
				{
					stringBuilder.Append(c);
				}
				else
				{
					stringBuilder.Append(' ');
				}
			}
			banner = stringBuilder.ToString();
			// The trailing language tag is read and discarded.
			reader.method_8();
		}

		public string Banner
		{
			get
			{
				return banner;
			}
		}
	}

	/// <summary>
	/// Parses code 51, which holds the list of methods that may continue followed by the
	/// partial-success flag, in that order.
	/// </summary>
	internal class AuthFailureMessage : SshPacket
	{
		private string[] authMethods;

		private bool partialSuccess;

		public AuthFailureMessage(byte[] buffer, int offset, int count, Encoding encoding)
		{
			SshPacketReader reader = new SshPacketReader(buffer, offset, count, encoding);
			byte code = reader.method_1();
			bool unexpected = code != 51;
			if (unexpected)
			{
				throw new SshException(SshErrorReason.ProtocolError, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", new object[]
				{
					code
				}));
			}
			// The name list arrives as one field, and this read returns it already split into an
			// array.
			authMethods = reader.method_9();
			partialSuccess = reader.method_2();
		}

		public string[] AuthMethods
		{
			get
			{
				return authMethods;
			}
		}

		public bool PartialSuccess
		{
			get
			{
				return partialSuccess;
			}
		}
	}

	/// <summary>
	/// Parses code 60 into three header strings and a list of prompts. The arrays prompts and
	/// echoFlags share indexes, so echoFlags[i] belongs to prompts[i].
	/// </summary>
	internal class KeyboardInteractiveInfoMessage : SshPacket
	{
		private string name;

		private string instruction;

		private string language;

		private string[] prompts;

		private bool[] echoFlags;

		public KeyboardInteractiveInfoMessage(byte[] buffer, int offset, int count, Encoding encoding)
		{
			SshPacketReader reader = new SshPacketReader(buffer, offset, count, encoding);
			byte code = reader.method_1();
			bool unexpected = code != 60;
			if (unexpected)
			{
				throw new SshException(SshErrorReason.ProtocolError, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", new object[]
				{
					code
				}));
			}
			name = reader.method_8();
			instruction = reader.method_8();
			// The language tag is stored, but no property exposes it.
			language = reader.method_8();
			uint promptCount = reader.method_3();
			// Caps the prompt count at 1024 before allocating two arrays of that size, so a
			// hostile count cannot force a huge allocation.
			bool tooMany = promptCount > 1024U;
			if (tooMany)
			{
				throw new InvalidOperationException();
			}
			// A count of zero yields two empty arrays, and the loop then reads nothing more.
			prompts = new string[(ulong)promptCount];
			echoFlags = new bool[(ulong)promptCount];
			for (int i = 0; i < prompts.Length; i++)
			{
				prompts[i] = reader.method_8();
				// Each prompt string is followed directly by its echo flag, so the reads alternate
				// string, flag, string, flag.
				echoFlags[i] = reader.method_2();
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		public string Instruction
		{
			get
			{
				return instruction;
			}
		}

		public string[] Prompts
		{
			get
			{
				return prompts;
			}
		}

		public bool[] EchoFlags
		{
			get
			{
				return echoFlags;
			}
		}
	}

	/// <summary>
	/// Sends code 61, a count, then each response string in array order. The count is taken from
	/// the array length, so the caller must pass the answers in the same order as the prompts
	/// received.
	/// </summary>
	internal class KeyboardInteractiveResponseMessage : SshPacket
	{
		private string[] responses;

		public KeyboardInteractiveResponseMessage(params string[] values)
		{
			responses = values;
		}

		public override void Write(PacketStream stream)
		{
			SshPacket.smethod_0(stream, 61);
			SshPacket.smethod_2(stream, (uint)responses.Length);
			for (int i = 0; i < responses.Length; i++)
			{
				SshPacket.smethod_8(stream, responses[i]);
			}
		}
	}

	/// <summary>
	/// Reads one length-prefixed field after the code and parses those bytes into an
	/// ObjectIdentifier.
	/// </summary>
	internal class ObjectIdentifierMessage : SshPacket
	{
		private ObjectIdentifier identifier;

		public ObjectIdentifierMessage(byte[] buffer, int offset, int count, Encoding encoding)
		{
			SshPacketReader reader = new SshPacketReader(buffer, offset, count, encoding);
			byte code = reader.method_1();
			// This reads the same code, 60, as the keyboard-interactive prompt message; which
			// class is used depends on the sign-in method in progress, not on the code.
			bool unexpected = code != 60;
			if (unexpected)
			{
				throw new SshException(SshErrorReason.ProtocolError, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", new object[]
				{
					code
				}));
			}
			byte[] buf = reader.method_7();
			identifier = ObjectIdentifier.Parse(buf);
		}

		public ObjectIdentifier Identifier
		{
			get
			{
				return identifier;
			}
		}
	}

	/// <summary>
	/// Both directions use code 61 with one length-prefixed blob, so a parsed message and one built
	/// from an array write the same layout. KeyboardInteractiveResponseMessage also uses code 61,
	/// but with a different body.
	/// </summary>
	internal class InfoResponseBlobMessage : SshPacket
	{
		private byte[] data;

		public InfoResponseBlobMessage(byte[] value)
		{
			data = value;
		}

		public InfoResponseBlobMessage(byte[] buffer, int offset, int count, Encoding encoding)
		{
			SshPacketReader reader = new SshPacketReader(buffer, offset, count, encoding);
			byte code = reader.method_1();
			bool unexpected = code != 61;
			if (unexpected)
			{
				throw new SshException(SshErrorReason.ProtocolError, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", new object[]
				{
					code
				}));
			}
			data = reader.method_7();
		}

		public override void Write(PacketStream stream)
		{
			SshPacket.smethod_0(stream, 61);
			SshPacket.smethod_5(stream, data, false);
		}

		public byte[] Data
		{
			get
			{
				return data;
			}
		}
	}

	/// <summary>
	/// Sends code 66 followed by the stored array as one length-prefixed blob.
	/// </summary>
	internal class RawDataMessage : SshPacket
	{
		private byte[] data;

		public RawDataMessage(byte[] value)
		{
			data = value;
		}

		public override void Write(PacketStream stream)
		{
			SshPacket.smethod_0(stream, 66);
			SshPacket.smethod_5(stream, data, false);
		}

		public byte[] Data
		{
			get
			{
				return data;
			}
		}
	}

	/// <summary>
	/// Handles code 80. A sent request carries a name, a reply flag and two typed values, while a
	/// received one keeps only the name and flag.
	/// </summary>
	internal class GlobalRequestMessage : SshPacket
	{
		public const string TcpipForward = "tcpip-forward";

		public const string CancelTcpipForward = "cancel-tcpip-forward";

		private string requestName;

		private bool wantReply;

		private object[] data;

		public GlobalRequestMessage(byte[] buffer, int offset, int count, Encoding encoding)
		{
			SshPacketReader reader = new SshPacketReader(buffer, offset, count, encoding);
			byte code = reader.method_1();
			bool unexpected = code != 80;
			if (unexpected)
			{
				throw new SshException(SshErrorReason.ProtocolError, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", new object[]
				{
					code
				}));
			}
			// Anything after the reply flag is left unread, so Data stays null for a received
			// request.
			requestName = reader.method_8();
			wantReply = reader.method_2();
		}

		public GlobalRequestMessage(string name, bool reply, params object[] args)
		{
			requestName = name;
			wantReply = reply;
			// Only the two forwarding requests are built here; both carry an address string and a
			// port.
			bool supported = name != null && (name == TcpipForward || name == CancelTcpipForward);
			if (!supported)
			{
				throw new NotSupportedException();
			}
			// args[0] must be a string and args[1] a boxed int. A boxed uint or long fails the
			// unboxing cast with InvalidCastException, and fewer than two entries throw
			// IndexOutOfRangeException. A port of 22 is stored as the uint 22.
			data = new object[]
			{
				(string)args[0],
				(uint)((int)args[1])
			};
		}

		public object[] Data
		{
			get
			{
				return data;
			}
		}

		public override void Write(PacketStream stream)
		{
			SshPacket.smethod_0(stream, 80);
			SshPacket.smethod_8(stream, requestName);
			SshPacket.smethod_1(stream, wantReply);
			// The values are written last, after the flag, in the order they were stored.
			SshPacket.smethod_9(stream, data);
		}

		public bool WantReply
		{
			get
			{
				return wantReply;
			}
		}
	}

	/// <summary>
	/// Parses or sends code 81. The expected body is chosen by the RequestKind passed in, not by
	/// anything inside the packet.
	/// </summary>
	internal class RequestSuccessMessage : SshPacket
	{
		private object[] data;

		public RequestSuccessMessage(byte[] buffer, int offset, int count, Encoding encoding, RequestKind kind)
		{
			SshPacketReader reader = new SshPacketReader(buffer, offset, count, encoding);
			byte code = reader.method_1();
			bool unexpected = code != 81;
			if (unexpected)
			{
				throw new SshException(SshErrorReason.ProtocolError, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", new object[]
				{
					code
				}));
			}
			// The reply shape depends on which request it answers: one kind carries a single
			// 32-bit value (such as a bound port), the others carry nothing.
			switch (kind)
			{
			case RequestKind.const_1:
				data = new object[]
				{
					reader.method_3()
				};
				break;
			case RequestKind.const_0:
			case RequestKind.const_2:
				data = new object[0];
				break;
			default:
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// The parameterless constructor leaves data null, and Write passes that null to the writer
		/// unchanged.
		/// </summary>
		public RequestSuccessMessage()
		{
		}

		public object[] Data
		{
			get
			{
				return data;
			}
		}

		public override void Write(PacketStream stream)
		{
			SshPacket.smethod_0(stream, 81);
			SshPacket.smethod_9(stream, data);
		}
	}

	/// <summary>
	/// Code 82 carries no fields, so the parsing constructor only validates the code and Write
	/// emits that single byte.
	/// </summary>
	internal class RequestFailureMessage : SshPacket
	{
		public RequestFailureMessage(byte[] buffer, int offset, int count, Encoding encoding)
		{
			SshPacketReader reader = new SshPacketReader(buffer, offset, count, encoding);
			byte code = reader.method_1();
			bool unexpected = code != 82;
			if (unexpected)
			{
				throw new SshException(SshErrorReason.ProtocolError, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", new object[]
				{
					code
				}));
			}
		}

		public RequestFailureMessage()
		{
		}

		public override void Write(PacketStream stream)
		{
			SshPacket.smethod_0(stream, 82);
		}
	}

	/// <summary>
	/// Handles code 90. The channel type string decides whether any host and port pairs follow the
	/// four fixed fields.
	/// </summary>
	internal class ChannelOpenMessage : SshPacket
	{
		public const string Session = "session";

		public const string DirectTcpIp = "direct-tcpip";

		public const string ForwardedTcpIp = "forwarded-tcpip";

		private string channelType;

		private uint senderChannel;

		private uint windowSize;

		private uint maxPacketSize;

		private object[] data;

		public ChannelOpenMessage(byte[] buffer, int offset, int count, Encoding encoding)
		{
			SshPacketReader reader = new SshPacketReader(buffer, offset, count, encoding);
			byte code = reader.method_1();
			bool unexpected = code != 90;
			if (unexpected)
			{
				throw new SshException(SshErrorReason.ProtocolError, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", new object[]
				{
					code
				}));
			}
			// The fixed fields are read first: the type, the sender channel number, the initial
			// window and the maximum packet size. Only after that does the type select the tail.
			channelType = reader.method_8();
			senderChannel = reader.method_3();
			windowSize = reader.method_3();
			maxPacketSize = reader.method_3();
			string type = channelType;
			// A session open carries no extra fields, so data stays null.
			if (type == Session)
			{
			}
			else if (type == ForwardedTcpIp || type == DirectTcpIp)
			{
				// Forwarded and direct channels carry two host and port pairs, read in wire order.
				data = new object[]
				{
					reader.method_8(),
					reader.method_3(),
					reader.method_8(),
					reader.method_3()
				};
			}
			else
			{
				// Any other type string throws, including a null type, because every comparison
				// above is false for null.
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Chooses the wire type from channel.Type and args. The forwarded flag lets Session and
		/// ForwardedTcpIp share the block below that fills the forwarded layout.
		/// </summary>
		public ChannelOpenMessage(SshSecureChannel channel, int packetSizeLimit, object[] args)
		{
			SshSecureChannelType type = channel.Type;
			bool forwarded;
			switch (type)
			{
			case SshSecureChannelType.Session:
				channelType = Session;
				// A session created with arguments is sent as a forwarded channel; the block below
				// overrides the type and data.
				forwarded = args.Length != 0;
				break;
			case SshSecureChannelType.DirectTcpIp:
				channelType = DirectTcpIp;
				data = new object[]
				{
					(string)args[0],
					(uint)((int)args[1]),
					"0.0.0.0",
					0U
				};
				forwarded = false;
				break;
			case SshSecureChannelType.ForwardedTcpIp:
				// ForwardedTcpIp sets no type here, because the forwarded block below assigns both
				// the type and the data.
				forwarded = true;
				break;
			default:
				throw new NotSupportedException();
			}
			// Reached only for ForwardedTcpIp, or for a Session with at least one argument. A
			// Session with an empty array skips this block and keeps data null, so args must not
			// be null for a Session.
			if (forwarded)
			{
				channelType = ForwardedTcpIp;
				data = new object[]
				{
					(string)args[0],
					(uint)((int)args[1]),
					"0.0.0.0",
					0U
				};
			}
			// The sender channel number and the window are taken from the channel object. The int
			// window is cast to uint before it is used in the packet size limit below.
			senderChannel = channel.UInt32_0;
			windowSize = (uint)channel.Int32_0;
			// The advertised packet size never exceeds the window or the caller's limit; for a
			// 32768 window and a 35000 limit it is 32768.
			maxPacketSize = (uint)Math.Min((long)((ulong)windowSize), (long)packetSizeLimit);
		}

		public string ChannelType
		{
			get
			{
				return channelType;
			}
		}

		public uint SenderChannel
		{
			get
			{
				return senderChannel;
			}
		}

		public uint WindowSize
		{
			get
			{
				return windowSize;
			}
		}

		public uint MaxPacketSize
		{
			get
			{
				return maxPacketSize;
			}
		}

		public object[] Data
		{
			get
			{
				return data;
			}
		}

		/// <summary>
		/// Write mirrors the parsing order, with the host and port pairs last. For a plain session
		/// data is null.
		/// </summary>
		public override void Write(PacketStream stream)
		{
			SshPacket.smethod_0(stream, 90);
			SshPacket.smethod_8(stream, channelType);
			SshPacket.smethod_2(stream, senderChannel);
			SshPacket.smethod_2(stream, windowSize);
			SshPacket.smethod_2(stream, maxPacketSize);
			SshPacket.smethod_9(stream, data);
		}
	}

	/// <summary>
	/// Handles code 92 with width, height, terminal name and language, read and written in that
	/// order.
	/// </summary>
	internal class PtyRequestMessage : SshPacket
	{
		private uint width;

		private uint height;

		private string term;

		private string language;

		public PtyRequestMessage(uint widthValue, uint heightValue, string termValue)
		{
			width = widthValue;
			height = heightValue;
			term = termValue;
			// The language defaults to an empty string so that Write always has a string to send.
			language = "";
		}

		public PtyRequestMessage(byte[] buffer, int offset, int count, Encoding encoding)
		{
			SshPacketReader reader = new SshPacketReader(buffer, offset, count, encoding);
			byte code = reader.method_1();
			bool unexpected = code != 92;
			if (unexpected)
			{
				throw new SshException(SshErrorReason.ProtocolError, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", new object[]
				{
					code
				}));
			}
			width = reader.method_3();
			height = reader.method_3();
			term = reader.method_8();
			language = reader.method_8();
		}

		public override void Write(PacketStream stream)
		{
			SshPacket.smethod_0(stream, 92);
			SshPacket.smethod_2(stream, width);
			SshPacket.smethod_2(stream, height);
			SshPacket.smethod_8(stream, term);
			SshPacket.smethod_8(stream, language);
		}

		public uint Width
		{
			get
			{
				return width;
			}
		}

		public uint Height
		{
			get
			{
				return height;
			}
		}

		public string Term
		{
			get
			{
				return term;
			}
		}
	}

	/// <summary>
	/// Handles code 91, which is four 32-bit fields: recipient, sender, window and maximum packet
	/// size.
	/// </summary>
	internal class ChannelOpenConfirmMessage : SshPacket
	{
		private uint recipientChannel;

		private uint senderChannel;

		private uint windowSize;

		private uint maxPacketSize;

		public ChannelOpenConfirmMessage(byte[] buffer, int offset, int count, Encoding encoding)
		{
			SshPacketReader reader = new SshPacketReader(buffer, offset, count, encoding);
			byte code = reader.method_1();
			bool unexpected = code != 91;
			if (unexpected)
			{
				throw new SshException(SshErrorReason.ProtocolError, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", new object[]
				{
					code
				}));
			}
			recipientChannel = reader.method_3();
			senderChannel = reader.method_3();
			windowSize = reader.method_3();
			maxPacketSize = reader.method_3();
		}

		/// <summary>
		/// A packetSize of 200000 is sent as 129024, while 32768 is sent unchanged.
		/// </summary>
		public ChannelOpenConfirmMessage(uint recipient, uint sender, uint window, int packetSize)
		{
			recipientChannel = recipient;
			senderChannel = sender;
			windowSize = window;
			// The packet size sent back is capped at 129024 bytes.
			maxPacketSize = (uint)Math.Min(129024, packetSize);
		}

		public uint RecipientChannel
		{
			get
			{
				return recipientChannel;
			}
		}

		public uint SenderChannel
		{
			get
			{
				return senderChannel;
			}
		}

		public uint WindowSize
		{
			get
			{
				return windowSize;
			}
		}

		public int MaxPacketSize
		{
			get
			{
				// Values above the signed range are clamped to int.MaxValue rather than wrapping
				// negative.
				if (maxPacketSize <= 2147483647U)
				{
					return (int)maxPacketSize;
				}
				return int.MaxValue;
			}
		}

		public override void Write(PacketStream stream)
		{
			SshPacket.smethod_0(stream, 91);
			SshPacket.smethod_2(stream, recipientChannel);
			SshPacket.smethod_2(stream, senderChannel);
			SshPacket.smethod_2(stream, windowSize);
			SshPacket.smethod_2(stream, maxPacketSize);
		}
	}

	/// <summary>
	/// Handles code 98. Typed arguments are pre-encoded into requestData when sending, while
	/// received bytes after the reply flag are kept whole.
	/// </summary>
	internal class ChannelRequestMessage : SshPacket
	{
		private uint recipientChannel;

		private string requestType;

		private byte[] requestData;

		private bool wantReply;

		public ChannelRequestMessage(uint recipient, string type, bool reply, Encoding encoding, params object[] args)
		{
			recipientChannel = recipient;
			requestType = type;
			wantReply = reply;
			// With no arguments, requestData stays null and Write sends only the header fields.
			bool hasArgs = args != null && args.Length != 0;
			if (hasArgs)
			{
				PacketStream stream = new PacketStream(encoding);
				// Arguments are encoded in the order given, each string as a length-prefixed
				// string and each uint as a 32-bit value. For example ("xterm", 80u) yields the
				// string first and then the number.
				for (int i = 0; i < args.Length; i++)
				{
					object obj = args[i];
					bool isString = obj is string;
					if (isString)
					{
						SshPacket.smethod_8(stream, (string)obj);
					}
					else
					{
						bool notUInt = !(obj is uint);
						if (notUInt)
						{
							// Only strings and uint values can be encoded; an int argument is
							// rejected, so ports and sizes must be cast to uint first.
							throw new NotSupportedException();
						}
						SshPacket.smethod_2(stream, (uint)obj);
					}
				}
				requestData = stream.ToArray();
			}
		}

		public ChannelRequestMessage(byte[] buffer, int offset, int count, Encoding encoding)
		{
			SshPacketReader reader = new SshPacketReader(buffer, offset, count, encoding);
			byte code = reader.method_1();
			bool unexpected = code != 98;
			if (unexpected)
			{
				throw new SshException(SshErrorReason.ProtocolError, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", new object[]
				{
					code
				}));
			}
			recipientChannel = reader.method_3();
			requestType = reader.method_8();
			wantReply = reader.method_2();
			// The remaining bytes are kept unparsed; their layout depends on the request type and
			// is decoded later.
			requestData = reader.method_10();
		}

		public string RequestType
		{
			get
			{
				return requestType;
			}
		}

		/// <summary>
		/// Decodes requestData according to the request type and reports the result through
		/// exitStatus. It reads the fields in the order the sender wrote them.
		/// </summary>
		public void DispatchExitStatus(SshSecureChannelExitStatus exitStatus)
		{
			// requestData must be non-null here, which holds for received requests because the
			// reading constructor always sets it.
			SshPacketReader reader = new SshPacketReader(requestData, 0, requestData.Length, CharMap.ASCII);
			string type = requestType;
			if (type != null)
			{
				// Request types other than exit-status and exit-signal are ignored.
				if (!(type == "exit-status"))
				{
					if (type == "exit-signal")
					{
						string signalName = reader.method_8();
						bool coreDumped = reader.method_2();
						// The third field of exit-signal is the error message; the language tag
						// after it is not read.
						string text = reader.method_8();
						exitStatus.method_1(signalName, coreDumped, text);
					}
				}
				else
				{
					// exit-status carries only one 32-bit status value, which is passed on as is.
					uint status = reader.method_3();
					exitStatus.method_0(status);
				}
			}
		}

		public override void Write(PacketStream stream)
		{
			SshPacket.smethod_0(stream, 98);
			SshPacket.smethod_2(stream, recipientChannel);
			SshPacket.smethod_8(stream, requestType);
			SshPacket.smethod_1(stream, wantReply);
			bool hasData = requestData != null;
			if (hasData)
			{
				SshPacket.smethod_5(stream, requestData, true);
			}
		}
	}

	/// <summary>
	/// Handles code 93, which is the recipient channel followed by the number of bytes to add to
	/// its window.
	/// </summary>
	internal class ChannelWindowAdjustMessage : SshPacket
	{
		private uint recipientChannel;

		private uint bytesToAdd;

		public ChannelWindowAdjustMessage(uint recipient, uint bytes)
		{
			recipientChannel = recipient;
			bytesToAdd = bytes;
		}

		public ChannelWindowAdjustMessage(byte[] buffer, int offset, int count, Encoding encoding)
		{
			SshPacketReader reader = new SshPacketReader(buffer, offset, count, encoding);
			byte code = reader.method_1();
			bool unexpected = code != 93;
			if (unexpected)
			{
				throw new SshException(SshErrorReason.ProtocolError, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", new object[]
				{
					code
				}));
			}
			recipientChannel = reader.method_3();
			bytesToAdd = reader.method_3();
		}

		public uint RecipientChannel
		{
			get
			{
				return recipientChannel;
			}
		}

		public uint BytesToAdd
		{
			get
			{
				return bytesToAdd;
			}
		}

		public override void Write(PacketStream stream)
		{
			SshPacket.smethod_0(stream, 93);
			SshPacket.smethod_2(stream, recipientChannel);
			SshPacket.smethod_2(stream, bytesToAdd);
		}
	}

	/// <summary>
	/// Sends a short channel message made only of a code and a recipient channel number. The
	/// constructor limits which codes are accepted.
	/// </summary>
	internal class ChannelStateMessage : SshPacket
	{
		private SshMessageCode messageCode;

		private uint recipientChannel;

		public ChannelStateMessage(SshMessageCode code, uint recipient)
		{
			// Only the listed state codes, each carrying just a channel number, may be built; any
			// other code throws.
			switch (code)
			{
			case SshMessageCode.const_36:
			case SshMessageCode.const_38:
			case SshMessageCode.const_39:
			case SshMessageCode.const_41:
			case SshMessageCode.const_42:
				break;
			default:
				throw new NotSupportedException();
			}
			messageCode = code;
			recipientChannel = recipient;
		}

		public override void Write(PacketStream stream)
		{
			// The enum value is cast to a byte, so it is sent directly as the message code.
			SshPacket.smethod_0(stream, (byte)messageCode);
			SshPacket.smethod_2(stream, recipientChannel);
		}
	}

	/// <summary>
	/// Sends code 94 with a recipient channel and a slice of the caller's buffer.
	/// </summary>
	internal class ChannelDataMessage : SshPacket
	{
		private uint recipientChannel;

		private byte[] buffer;

		private int offset;

		private int count;

		/// <summary>
		/// The array is stored by reference together with its start and length, and nothing is
		/// copied here. Start plus length must stay inside data for Write to succeed.
		/// </summary>
		public ChannelDataMessage(uint recipient, byte[] data, int start, int length)
		{
			recipientChannel = recipient;
			buffer = data;
			offset = start;
			count = length;
		}

		public override void Write(PacketStream stream)
		{
			SshPacket.smethod_0(stream, 94);
			SshPacket.smethod_2(stream, recipientChannel);
			// Writes only the given slice of the caller's buffer, so the buffer must not be
			// changed before the packet is written.
			SshPacket.smethod_6(stream, buffer, offset, count, false);
		}
	}
}
