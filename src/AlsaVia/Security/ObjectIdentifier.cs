using System;

namespace AlsaVia.Security
{
	/// <summary>An object identifier in dotted form, such as "1.2.840.113549.1.1.1".</summary>
	public class ObjectIdentifier
	{
		private readonly string value;

		public ObjectIdentifier(string value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			this.value = value;
		}

		public ObjectIdentifier(ObjectIdentifier oid)
			: this(oid.Value)
		{
		}

		public string Value
		{
			get { return this.value; }
		}

		public override string ToString()
		{
			return this.value;
		}
	}
}
