/*
 * Walks an element with the ElementReader loop helpers, advancing past its nodes without matching
 * any child name or writing to the XmlPayload argument.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class SharedBaseReader : ElementReader<XmlPayload>
	{
		public SharedBaseReader(string name) : base(name)
		{
		}

		/// <summary>
		/// Returns the instance registered under name, and creates and registers one when
		/// FindElement returns null.
		/// </summary>
		public static SharedBaseReader GetOrCreate(string name)
		{
			SharedBaseReader instance = ElementObjectRegistry.FindElement<SharedBaseReader>(name);
			if (instance == null)
			{
				instance = new SharedBaseReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, XmlPayload payload)
		{
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			do
			{
				if (base.HasElementName)
				{
					base.AdvanceReader(xmlReader);
				}
			}
			while (base.CanReadElement(xmlReader));
		}
	}
}
