/*
 * Reads a GetRoleRequest. A Properties element's String children are collected as plain text into
 * the RoleNames array, and an Identity element supplies Mailbox from its text. Any other element
 * or attribute goes to the common reader, and GetCached keeps one instance per element name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class PropertiesReader : ElementReader<GetRoleRequest>
	{
		public PropertiesReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}
		public static PropertiesReader GetCached(string elementName)
		{
			PropertiesReader instance = ElementObjectRegistry.FindElement<PropertiesReader>(elementName);
			if (instance == null)
			{
				instance = new PropertiesReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		public override void ReadContent(XmlReader reader, GetRoleRequest request)
		{
			if (this.ReadUntilElement(reader))
			{
				this.AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					string localName = reader.LocalName;
					if (localName == "Properties")
					{
						XmlReader subtree = reader.ReadSubtree();
						// Strings are read directly rather than through a child reader. Each
						// String child contributes the Value of the node read after it; for
						// example, <String>a</String> adds "a".
						List<string> list = new List<string>();
						while (this.HasMoreContent(subtree))
						{
							if (reader.NodeType == XmlNodeType.Element)
							{
								string childName = subtree.LocalName;
								if (childName == "String")
								{
									subtree.Read();
									string item = subtree.Value;
									list.Add(item);
								}
							}
							this.AdvanceReader(subtree);
						}
						request.RoleNames = list.ToArray();
					}
					else if (localName == "Identity")
					{
						// A self-closing Identity leaves Mailbox unchanged; otherwise the first
						// child's Value becomes Mailbox.
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							request.Mailbox = reader.Value;
						}
					}
					else
					{
						this.commonReader.ReadCommonElement(reader, request);
					}
				}
				if (this.HasElementName)
				{
					this.AdvanceReader(reader);
				}
			}
			while (this.CanReadElement(reader));
		}
		private ReaderBase commonReader;
	}
}
