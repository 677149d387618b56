using System;
using System.Collections;
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	/// <summary>
	/// A SET OF or SEQUENCE OF nodes. Derived collections create their items in StartConstructed;
	/// the rest of the decoding and the encoding are done here.
	/// </summary>
	public abstract class CryptographicCollection : IEnumerable, IAsn1Component
	{
		private readonly ArrayList items = new ArrayList();

		private readonly Asn1Type type;

		internal CryptographicCollection(Asn1Type type)
		{
			this.type = type;
		}

		public int Count
		{
			get { return this.items.Count; }
		}

		internal object this[int index]
		{
			get { return this.items[index]; }
			set { this.items[index] = value; }
		}

		internal void AddItem(object item)
		{
			this.items.Add(item);
		}

		internal void RemoveItem(object item)
		{
			this.items.Remove(item);
		}

		internal void RemoveItemAt(int index)
		{
			this.items.RemoveAt(index);
		}

		public void CopyTo(Array array, int index)
		{
			this.items.CopyTo(array, index);
		}

		public IEnumerator GetEnumerator()
		{
			return this.items.GetEnumerator();
		}

		/// <summary>
		/// Puts the items of a SET in the order of their encodings, the order Asn1Writer writes
		/// them in, so that items read by index match the encoding.
		/// </summary>
		internal void Commit()
		{
			if (this.type != Asn1Type.Set)
			{
				return;
			}
			object[] array = this.items.ToArray();
			Asn1Container[] keys = new Asn1Container[array.Length];
			for (int i = 0; i < array.Length; i++)
			{
				keys[i] = new Asn1Container(Asn1Writer.Encode((IAsn1Component)array[i]));
			}
			Array.Sort(keys, array);
			this.items.Clear();
			this.items.AddRange(array);
		}

		/// <summary>Checks that every item is a node that can be encoded.</summary>
		internal void Validate()
		{
			foreach (object item in this.items)
			{
				if (!(item is IAsn1Component))
				{
					throw new CryptographicException("Invalid item in " + this.type + ".");
				}
			}
		}

		void IAsn1Component.Start(Asn1Type type, bool constructed, int length)
		{
			Asn1Encoder.CheckType(this.type, type, constructed);
		}

		IAsn1Component IAsn1Component.StartConstructed(Asn1Type type, bool constructed, int index)
		{
			return null;
		}

		void IAsn1Component.WriteContent(byte[] buffer, int offset, int count)
		{
		}

		void IAsn1Component.Finish()
		{
		}

		void IAsn1Component.WriteTo(Asn1Writer writer)
		{
			writer.WriteConstructed(this.type, this.items);
		}
	}
}
