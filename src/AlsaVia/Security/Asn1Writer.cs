/*
 * Writes ASN.1 nodes as tag, length and content bytes to a stream. The depth field chooses how
 * constructed nodes are written. At depth zero, a writer emits an indefinite-length header, then
 * the children, then two zero bytes. At any other depth, the children are first written into
 * memory by a definite-length writer so the length is known, and SET children are sorted by their
 * encodings. pendingTag, set by WriteImplicit or WriteExplicit, replaces the universal tag in the
 * next tag byte written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	internal class Asn1Writer
	{
		private Stream stream;

		// Nesting depth of distinguished (definite-length) encoding; negative when it is always used.
		private int depth;

		// Context tag number applied to the next node, or -1 for none.
		private int pendingTag;

		public Asn1Writer(Stream output)
		{
			if (output == null)
			{
				throw new ArgumentNullException("output");
			}
			this.stream = output;
			this.pendingTag = -1;
		}

		public void Detach()
		{
			this.stream = null;
		}

		public void WriteLength(int length)
		{
			if (length < 128)
			{
				this.stream.WriteByte((byte)length);
				return;
			}
			// Long form: 0x80 plus the count of significant big-endian bytes, then those bytes;
			// 300 gives 82 01 2C.
			byte[] bytes = BitConverter.GetBytes(length);
			Array.Reverse(bytes, 0, bytes.Length);
			int num = 0;
			while (num < 4 && 0 == bytes[num])
			{
				num++;
			}
			this.stream.WriteByte((byte)(128 + (4 - num)));
			this.stream.Write(bytes, num, 4 - num);
		}

		public void EnterConstructed()
		{
			if (this.depth < 0)
			{
				return;
			}
			this.depth++;
		}

		public void ExitConstructed()
		{
			if (this.depth < 0)
			{
				return;
			}
			if (this.depth == 0)
			{
				throw new CryptographicException("Unable to end distinguished encoding that was not started.");
			}
			this.depth--;
		}

		private static IEnumerable SortSetElements(IEnumerable nodes)
		{
			// Two children with identical encodings make SortedList.Add throw ArgumentException.
			SortedList<Asn1Container, object> sortedList = new SortedList<Asn1Container, object>();
			foreach (IAsn1Component ss in nodes)
			{
				byte[] value = Encode(ss);
				sortedList.Add(new Asn1Container(value), null);
			}
			return sortedList.Keys;
		}

		public void WriteSequence(params IAsn1Component[] nodes)
		{
			WriteConstructed(Asn1Type.Sequence, nodes);
		}

		public void WriteConstructed(Asn1Type type, IEnumerable nodes)
		{
			if (nodes == null)
			{
				throw new ArgumentNullException("nodes");
			}
			byte b;
			if (this.pendingTag >= 0)
			{
				// Context-specific constructed tag: 0xA0 plus the tag number, so tag 1 gives 0xA1.
				b = (byte)(160 + this.pendingTag);
			}
			else
			{
				b = (byte)(32 | (int)type);
			}
			// Cleared before the children are written, so the tag applies to this node and not to
			// its first child.
			this.pendingTag = -1;
			if (this.depth != 0)
			{
				if (type == Asn1Type.Set)
				{
					nodes = SortSetElements(nodes);
				}
				// The inner writer has depth -1, so nested nodes also get definite lengths, and
				// the outer length can be read from the buffer.
				MemoryStream memoryStream = new MemoryStream();
				Asn1Writer output = new Asn1Writer(memoryStream)
				{
					depth = -1
				};
				foreach (IAsn1Component ss in nodes)
				{
					ss.WriteTo(output);
				}
				output.Detach();
				this.stream.WriteByte(b);
				this.WriteLength((int)memoryStream.Length);
				// GetBuffer can be longer than the data, so only Length bytes are copied.
				this.stream.Write(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
				return;
			}
			this.stream.WriteByte(b);
			// 0x80 marks an indefinite length, which the two zero bytes written after the children
			// end.
			this.stream.WriteByte(128);
			foreach (IAsn1Component ss in nodes)
			{
				ss.WriteTo(this);
			}
			this.stream.WriteByte(0);
			this.stream.WriteByte(0);
		}

		public void WriteObject(IAsn1Component node)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node");
			}
			node.WriteTo(this);
		}

		public void WriteImplicit(int tag, IAsn1Component node)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node");
			}
			if (this.pendingTag != -1)
			{
				throw new CryptographicException("Double-tagged implicit node encountered.");
			}
			// The node's first tag byte consumes this tag, and the reset keeps it from carrying
			// over if the node wrote none.
			this.pendingTag = tag;
			node.WriteTo(this);
			this.pendingTag = -1;
		}

		public void WriteExplicit(int tag, IAsn1Component node)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node");
			}
			if (this.pendingTag != -1)
			{
				throw new CryptographicException("Double-tagged explicit node encountered.");
			}
			Asn1Object primitive = node as Asn1Object;
			if (primitive != null)
			{
				// An Asn1Object is wrapped directly: 0xA0 plus the tag, then the length of its
				// full encoding, then the node with its own universal tag.
				this.stream.WriteByte((byte)(160 + tag));
				this.WriteLength(primitive.EncodedLength);
				((IAsn1Component)primitive).WriteTo(this);
				return;
			}
			// Other components go through WriteConstructed, which uses the pending tag as the
			// outer tag around the node.
			this.pendingTag = tag;
			this.WriteConstructed(Asn1Type.Sequence, new IAsn1Component[1] { node });
		}

		public void WriteEncoded(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			if (this.pendingTag != -1)
			{
				// Keeps the constructed bit, marks the tag as context-specific and adds the tag
				// number; 0x30 with tag 2 gives 0xA2.
				int value = buffer[0] & 0x20 | 0x80;
				value += this.pendingTag;
				this.stream.WriteByte((byte)value);
				this.stream.Write(buffer, 1, buffer.Length - 1);
				this.pendingTag = -1;
			}
			else
			{
				this.stream.Write(buffer, 0, buffer.Length);
			}
		}

		public void WritePrimitive(Asn1Type type, byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			int num = (int)type;
			if (this.pendingTag != -1)
			{
				num = (num & 0x20) | 0x80;
				num += this.pendingTag;
				this.pendingTag = -1;
			}
			this.stream.WriteByte((byte)num);
			this.WriteLength(buffer.Length);
			this.stream.Write(buffer, 0, buffer.Length);
		}

		public static byte[] Encode(IAsn1Component node)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node");
			}
			MemoryStream serializedMemoryStream = new MemoryStream();
			// depth -1 makes every nested constructed node use definite lengths.
			Asn1Writer output = new Asn1Writer(serializedMemoryStream)
			{
				depth = -1
			};
			node.WriteTo(output);
			output.Detach();
			return serializedMemoryStream.ToArray();
		}
	}
}
