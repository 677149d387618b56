using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MK = MimeKit;

namespace AlsaVia.Mime.Headers
{
	/// <summary>
	/// A mailbox: an address with an optional display name. An address-less entry keeps only its
	/// name (a group marker, or a mailbox without host); an empty group is kept as "name:;".
	/// </summary>
	[Serializable]
	public class MailAddress
	{
		private readonly string address;
		private readonly string displayName;

		public MailAddress(string address, string displayName)
		{
			this.address = address ?? string.Empty;
			this.displayName = displayName;
		}

		public string Address
		{
			get { return this.address; }
		}

		public string DisplayName
		{
			get { return this.displayName; }
		}

		/// <summary>The header form: encoded words for a display name that needs them.</summary>
		internal string Encode()
		{
			if (this.address.Length == 0 || this.address.EndsWith(":;", StringComparison.Ordinal))
			{
				return this.address.Length == 0 ? MK.Utils.MimeUtils.Quote(this.displayName ?? string.Empty) : this.address;
			}
			try
			{
				return new MK.MailboxAddress(this.displayName, this.address).ToString(true);
			}
			catch (MK.ParseException)
			{
				return string.IsNullOrEmpty(this.displayName) ? "<" + this.address + ">" : MK.Utils.MimeUtils.Quote(this.displayName) + " <" + this.address + ">";
			}
		}

		public override string ToString()
		{
			if (string.IsNullOrEmpty(this.displayName))
			{
				return this.address;
			}
			if (this.address.Length == 0)
			{
				return this.displayName;
			}
			return MK.Utils.MimeUtils.Quote(this.displayName) + " <" + this.address + ">";
		}

		public override bool Equals(object obj)
		{
			MailAddress other = obj as MailAddress;
			return (object)other != null && string.Equals(this.address, other.address, StringComparison.OrdinalIgnoreCase) && this.displayName == other.displayName;
		}

		public override int GetHashCode()
		{
			return this.address.ToLowerInvariant().GetHashCode();
		}

		public static bool operator ==(MailAddress a, MailAddress b)
		{
			return (object)a == null ? (object)b == null : a.Equals(b);
		}

		public static bool operator !=(MailAddress a, MailAddress b)
		{
			return !(a == b);
		}
	}

	/// <summary>
	/// The addresses of an address header. One taken from a message writes itself back into that
	/// message's header when Add is called.
	/// </summary>
	[Serializable]
	public class MailAddressCollection : IEnumerable<MailAddress>
	{
		private readonly List<MailAddress> list = new List<MailAddress>();

		[NonSerialized]
		internal Action<MailAddressCollection> changed;

		public MailAddressCollection()
		{
		}

		public int Count
		{
			get { return this.list.Count; }
		}

		public MailAddress this[int index]
		{
			get { return this.list[index]; }
		}

		public void Add(MailAddress address)
		{
			if ((object)address == null)
			{
				throw new ArgumentNullException("address");
			}
			this.list.Add(address);
			if (this.changed != null)
			{
				this.changed(this);
			}
		}

		/// <summary>Adds without writing back into a message (used while building a collection).</summary>
		internal void AddInternal(MailAddress address)
		{
			this.list.Add(address);
		}

		internal string Encode()
		{
			StringBuilder text = new StringBuilder();
			foreach (MailAddress address in this.list)
			{
				if (text.Length > 0)
				{
					text.Append(",\r\n ");
				}
				text.Append(address.Encode());
			}
			return text.ToString();
		}

		/// <summary>Parses an address header; members of a group are listed one by one.</summary>
		internal static bool TryParse(string raw, out MailAddressCollection addresses)
		{
			addresses = new MailAddressCollection();
			if (raw == null || raw.Trim().Length == 0)
			{
				return true;
			}
			MK.InternetAddressList list;
			if (!MK.InternetAddressList.TryParse(raw, out list))
			{
				addresses = null;
				return false;
			}
			foreach (MK.InternetAddress address in list)
			{
				addresses.AddParsed(address);
			}
			return true;
		}

		private void AddParsed(MK.InternetAddress address)
		{
			MK.GroupAddress group = address as MK.GroupAddress;
			if (group == null)
			{
				MK.MailboxAddress mailbox = (MK.MailboxAddress)address;
				this.list.Add(new MailAddress(mailbox.Address, string.IsNullOrEmpty(mailbox.Name) ? null : mailbox.Name));
				return;
			}
			if (group.Members.Count == 0)
			{
				this.list.Add(new MailAddress(group.Name + ":;", null));
				return;
			}
			foreach (MK.InternetAddress member in group.Members)
			{
				this.AddParsed(member);
			}
		}

		public override string ToString()
		{
			return string.Join(", ", this.list);
		}

		public IEnumerator<MailAddress> GetEnumerator()
		{
			return this.list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}
}
