#region

using global::FileSystem;
using System;
using System.Collections.Generic;

#endregion

namespace AlsaVia.Net.Protocols
{
	/// <summary>
	///   Represents a protocol message.
	/// </summary>
	internal abstract class ProtocolMessage
	{
		private readonly PacketType
			type;

		/// <summary>
		///   Initializes a new instance with the specified packet type.
		/// </summary>
		public ProtocolMessage(PacketType type)
		{
			this.type = type;
		}

		public abstract void WriteTo(ByteBuffer buffer);

		public PacketType Type
		{
			get
			{
				return type;
			}
		}
	}

	internal class ExtensionListMessage : ProtocolMessage
	{
		private readonly int
			flags;

		private readonly string[]
			extensions;

		public ExtensionListMessage(int flags, params string[] extensions)
			: base(PacketType.VERSION)
		{
			this.flags = flags;
			// Extensions are written as consecutive name/value pairs, so an odd count is rejected
			// before anything is stored.
			if (extensions.Length % 2 != 0)
			{
				throw new ArgumentException("Invalid extensions", "extensions");
			}
			this.extensions = extensions;
		}

		public ExtensionListMessage(ByteBuffer buffer)
			: base(PacketType.VERSION)
		{
			flags = buffer.ReadInt32();
			extensions = new string[0];
		}

		public override void WriteTo(ByteBuffer buffer)
		{
			buffer.WriteInt32(flags);
			string[] array = extensions;
			foreach (string text in array)
			{
				// A null item is written as an empty string so that every pair still takes two
				// slots in the output.
				if (text == null)
				{
					buffer.WriteString("");
				}
				else
				{
					buffer.WriteString(text);
				}
			}
		}

		public int Flags
		{
			get
			{
				return flags;
			}
		}
	}

	internal class TypedStringMessage : ProtocolMessage
	{
		private readonly RequestKind
			kind;

		private readonly string
			text;

		public TypedStringMessage(RequestKind kind, string text)
			: base(PacketType.SHARE)
		{
			this.kind = kind;
			this.text = text;
		}

		public override void WriteTo(ByteBuffer buffer)
		{
			// The order is fixed: kind, then text, then a zero word.
			buffer.WriteInt32((int)kind);
			buffer.WriteString(text);
			buffer.WriteInt32(0);
		}

		public RequestKind Kind
		{
			get
			{
				return kind;
			}
		}

		public string Text
		{
			get
			{
				return text;
			}
		}
	}

	internal class EntryListMessage : ProtocolMessage
	{
		private readonly List<ListEntry>
			entries;

		public EntryListMessage(List<ListEntry> entries)
			: base(PacketType.NAME)
		{
			this.entries = entries;
		}

		public EntryListMessage(ListEntry entry)
			: base(PacketType.NAME)
		{
			entries = new List<ListEntry>(1);
			entries.Add(entry);
		}

		public EntryListMessage(ByteBuffer buffer, int version)
			: base(PacketType.NAME)
		{
			int num = buffer.ReadInt32();
			// A negative count is rejected; a count of zero gives an empty list.
			if (num < 0)
			{
				throw new ArgumentException("Invalid entry count", "buffer");
			}
			entries = new List<ListEntry>();
			for (int i = 0; i < num; i++)
			{
				ListEntry item = new ListEntry(buffer, version);
				entries.Add(item);
			}
		}

		public override void WriteTo(ByteBuffer buffer)
		{
			// The count comes first so that a reader knows how many entries follow.
			buffer.WriteInt32(entries.Count);
			for (int i = 0; i < entries.Count; i++)
			{
				entries[i].Write(buffer);
			}
		}
	}

	internal class SingleEntryMessage : ProtocolMessage
	{
		private readonly SftpFileAttributes
			attributes;

		public SingleEntryMessage(SftpFileAttributes attributes)
			: base(PacketType.ATTRS)
		{
			this.attributes = attributes;
		}

		public SingleEntryMessage(ByteBuffer buffer, int version)
			: base(PacketType.ATTRS)
		{
			attributes = new SftpFileAttributes(buffer, version);
		}

		public override void WriteTo(ByteBuffer buffer)
		{
			attributes.WriteTo(buffer);
		}
	}

	/// <summary>
	///   Represents an entry of the name response packet.
	/// </summary>
	internal class ListEntry
	{
		private readonly int
			version;

		private readonly string
			name;

		private readonly string
			longName;

		private readonly SftpFileAttributes
			attributes;

		/// <summary>
		///   Initializes a new instance of the <see cref="ListEntry" />
		///   class.
		/// </summary>
		/// <param name="name">The new file name value.</param>
		/// <param name="longName">The long name value.</param>
		/// <param name="attributes">Attributes related to the
		///   specified file.</param>
		public ListEntry(string name, string longName, SftpFileAttributes attributes)
		{
			// The version comes from the attributes, so this constructor needs non-null
			// attributes.
			version = attributes.Version;
			this.name = name;
			this.longName = longName;
			this.attributes = attributes;
		}

		/// <summary>
		///   Initializes a new instance of the <see cref="ListEntry" />
		///   class from generic parameters.
		/// </summary>
		/// <param name="version">The protocol version value.</param>
		/// <param name="name">The new file name value.</param>
		public ListEntry(int version, string name)
		{
			this.version = version;
			this.name = name;
			// No attributes are set here, so Write falls back to writing a zero flags word.
			longName = name;
		}

		/// <summary>
		///   Initializes a new instance of the <see cref="ListEntry" />
		///   class from a specified SFTP packet.
		/// </summary>
		/// <param name="buffer">The source packet.</param>
		/// <param name="version">The protocol version value.</param>
		public ListEntry(ByteBuffer buffer, int version)
		{
			this.version = version;
			name = buffer.ReadRawString();
			longName = version < 4 ? buffer.ReadRawString() : name;
			attributes = new SftpFileAttributes(buffer, version);
		}

		public void Write(ByteBuffer buffer)
		{
			buffer.WriteString(name);
			// The long name is written only for versions below 4.
			if (version < 4)
			{
				buffer.WriteString(longName);
			}
			if (attributes != null)
			{
				attributes.WriteTo(buffer);
				return;
			}
			// With no attributes, a zero flags word is written, and versions 4 and up add one more
			// byte. This matches the 4 or 5 used in Size.
			buffer.WriteUInt32(0u);
			if (version >= 4)
			{
				buffer.WriteByte(5);
			}
		}

		/// <summary>
		///   Gets the estimated size of the instance.
		/// </summary>
		public int Size
		{
			get
			{
				// The estimate counts string characters rather than encoded bytes and leaves out
				// length prefixes. For example, version 3 with the name "a.txt", a 10-character
				// long name and no attributes gives 5 + 4 + 10 = 19.
				int num = name.Length + (attributes != null ? attributes.EncodedLength : (version >= 4 ? 5 : 4));
				if (version < 4)
				{
					num += longName.Length;
				}
				return num;
			}
		}
	}
}
