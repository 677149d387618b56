using System;
using System.Runtime.CompilerServices;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Base for readers that fill a new T from one XML element. Subclasses supply only ReadContent.
	/// </summary>
	internal abstract class ElementReader<T> : XmlElementObject where T : new()
	{
		public ElementReader(string elementName) : base(elementName)
		{
		}

		public abstract void ReadContent(XmlReader reader, T target);

		public override object ReadValue(XmlReader reader)
		{
			return this.CreateAndRead(reader);
		}

		/// <summary>
		/// Creates a fresh target and fills it from the reader's current position.
		/// </summary>
		public T CreateAndRead(XmlReader reader)
		{
			// default(T) is null only when T is a reference type, and then a new instance is
			// created. For a value type the default value is filled in instead.
			T t = (default(T) == null) ? Activator.CreateInstance<T>() : default(T);
			this.ReadContent(reader, t);
			return t;
		}
	}
}
