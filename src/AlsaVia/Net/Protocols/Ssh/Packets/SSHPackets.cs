using System;
using System.Collections.Generic;
using global::FileSystem;
using AlsaVia.Net.Protocols.Ssh;
using AlsaVia.Net.Protocols.Ssh.Packets;

namespace AlsaVia.Net.Protocols.Ssh.Packets {
	/// <summary>
	/// Authentication failure packet.
	/// </summary>	
	class UserAuthFailurePacket : SshMessage {
		string[] methods;
		bool partialSuccess;

		/// <summary>
		/// Any read failure, including a truncated list or a missing boolean, is reported as a
		/// parse error.
		/// </summary>
		public UserAuthFailurePacket(ByteBuffer reader) : base(MessageType.UserAuthFailure) {
			try {
				this.methods = reader.ReadNameList();
				this.partialSuccess = reader.ReadBoolean();
			} catch (Exception ex) {
				throw new SshException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", ex);
			}
		}

		/// <summary>
		/// Initializes the packet.
		/// </summary>
		/// <param name="partialSuccess">Partial success flag.</param>
		/// <param name="methods">Authentication methods.</param>
		public UserAuthFailurePacket(bool partialSuccess, params string[] methods) : base(MessageType.UserAuthFailure) {
			// A null method list is sent as an empty name list.
			if (methods == null) {
				this.methods = new string[0];
			}
			else {
				this.methods = methods;
			}
			this.partialSuccess = partialSuccess;
		}

		/// <summary>
		/// Fills in package content.
		/// </summary>
		protected override void WriteTo(ByteBuffer writer) {
			writer.WriteNameList(this.methods);
			writer.WriteBool(this.partialSuccess);
		}

		/// <summary>
		/// Authentication methods.
		/// </summary>
		public string[] Methods {
			get {
				return this.methods;
			}
		}

		public bool PartialSuccess {
			get {
				return partialSuccess;
			}
		}
	}

	/// <summary>
	/// Authentication success packet.
	/// </summary>	
	class UserAuthSuccessPacket : SshMessage {
		/// <summary>
		/// This message has no body; only its code is written.
		/// </summary>
		public UserAuthSuccessPacket()
			: base(MessageType.UserAuthSuccess) {
		}

		/// <summary>
		/// Fills in package content.
		/// </summary>
		protected override void WriteTo(ByteBuffer writer) {
		}
	}

	/// <summary>
	/// Packet carrying a list of strings.
	/// </summary>
	class StringListPacket : SshMessage {
		string[] names;
		protected StringListPacket()
			: base(MessageType.UserAuthInfoResponse) {
		}

		/// <summary>
		/// Initializes the packet from received data.
		/// </summary>
		/// <param name="reader">Byte array received.</param>
		public StringListPacket(ByteBuffer reader) : base(MessageType.UserAuthInfoResponse) {
			try {
				int count = reader.ReadInt32();
				// A negative count is rejected. Because the outer catch wraps it again, the
				// reported error still carries this exception as its inner cause.
				if (count < 0)
					throw new SshException(false, DisconnectReason.ProtocolError, "Error while parsing packet.");
				// Each string is read before it is stored, so the list only grows with the data actually present.
				var list = new List<string>();
				for (int i = 0; i < count; ++i) {
					list.Add(reader.ReadString());
				}
				this.names = list.ToArray();
			} catch (Exception ex) {
				throw new SshException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", ex);
			}
		}

		/// <summary>
		/// Initializes the packet.
		/// </summary>
		/// <param name="methods">Strings to send.</param>
		public StringListPacket(params string[] methods)
			: base(MessageType.UserAuthInfoResponse) {
			// The array is stored as given, not copied; a null array fails later in WriteBody.
			this.names = methods;
		}

		/// <summary>
		/// Fills in package content.
		/// </summary>
		protected override void WriteTo(ByteBuffer writer) {
			writer.WriteUInt32((uint)names.Length);
			for (int i = 0; i < names.Length; ++i) {
				writer.WriteString(names[i]);
			}
		}

		/// <summary>
		/// Strings carried by the packet.
		/// </summary>
		public string[] Names {
			get {
				return this.names;
			}
		}
	}

	/// <summary>
	/// Packet carrying a single string.
	/// </summary>
	class SingleStringListPacket : StringListPacket {
		string singleName;

		/// <summary>
		/// Initializes the packet.
		/// </summary>
		/// <param name="method">String to send.</param>
		public SingleStringListPacket(string method) {
			this.singleName = method;
		}

		/// <summary>
		/// Fills in package content.
		/// </summary>
		protected override void WriteTo(ByteBuffer writer) {
			writer.WriteUInt32(1);
			writer.WriteString(this.singleName);
		}
	}

	/// <summary>
	/// Base class for simple SSH packages.
	/// </summary>	
	abstract class SshPacket {
		/// <summary>
		/// Packet code.
		/// </summary>
		private readonly MessageType code;

		/// <summary>
		/// Fills in package content.
		/// </summary>
		public abstract void WriteBody(ByteBuffer writer);

		public SshPacket(MessageType code) {
			this.code = code;
		}

		/// <summary>
		/// Packet code.
		/// </summary>
		public MessageType Code {
			get {
				return code;
			}
		}
	}
}
