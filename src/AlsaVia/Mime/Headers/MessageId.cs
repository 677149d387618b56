using System;
using System.Collections;
using System.Collections.Generic;
using MK = MimeKit;

namespace AlsaVia.Mime.Headers
{
	/// <summary>A message or content identifier, written "&lt;id&gt;".</summary>
	[Serializable]
	public class MessageId
	{
		private readonly string id;

		/// <summary>A new unique identifier (random left part, this host's name on the right).</summary>
		public MessageId()
		{
			this.id = MK.Utils.MimeUtils.GenerateMessageId();
		}

		/// <summary>An identifier given with or without its angle brackets.</summary>
		public MessageId(string id)
		{
			if (id == null)
			{
				throw new ArgumentNullException("id");
			}
			this.id = MK.Utils.MimeUtils.ParseMessageId(id) ?? id.Trim().TrimStart('<').TrimEnd('>');
		}

		/// <summary>The identifier of a header, or null when it holds none.</summary>
		internal static MessageId TryParse(string raw)
		{
			string id = MK.Utils.MimeUtils.ParseMessageId(raw);
			return id == null ? null : new MessageId(id);
		}

		public string Id
		{
			get { return this.id; }
		}

		public override bool Equals(object obj)
		{
			MessageId other = obj as MessageId;
			return other != null && this.id == other.id;
		}

		public override int GetHashCode()
		{
			return this.id.GetHashCode();
		}

		public override string ToString()
		{
			return "<" + this.id + ">";
		}
	}

	/// <summary>The identifiers of an In-Reply-To or References header.</summary>
	[Serializable]
	public class MessageIdCollection : IEnumerable<MessageId>
	{
		private readonly List<MessageId> list = new List<MessageId>();

		public int Count
		{
			get { return this.list.Count; }
		}

		public MessageId this[int index]
		{
			get { return this.list[index]; }
		}

		public void Add(MessageId id)
		{
			if (id == null)
			{
				throw new ArgumentNullException("id");
			}
			this.list.Add(id);
		}

		internal static MessageIdCollection Parse(string raw)
		{
			MessageIdCollection ids = new MessageIdCollection();
			foreach (string id in MK.Utils.MimeUtils.EnumerateReferences(raw ?? string.Empty))
			{
				ids.list.Add(new MessageId(id));
			}
			return ids;
		}

		public override string ToString()
		{
			return string.Join(" ", this.list);
		}

		public IEnumerator<MessageId> GetEnumerator()
		{
			return this.list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}
}
