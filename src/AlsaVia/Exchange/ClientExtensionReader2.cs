/*
 * Fills a ClientExtensionAction from an XML element, walking its nodes with the ElementReader loop
 * helpers and branching on each element or attribute's local name. A ClientExtension child is read
 * into Extension by the ClientExtensionReader registered under that name. ActionId text is
 * converted by SetClientExtensionActionIdTypeParser, and ExtensionId text is stored in Payload.
 * Other names are passed over.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ClientExtensionReader2 : ElementReader<ClientExtensionAction>
	{
		/// <summary>
		/// Reassigned from the registry each time a ClientExtension node is met, so it holds the
		/// last nested reader used.
		/// </summary>
		private ClientExtensionReader clientExtensionReader;

		public ClientExtensionReader2(string name) : base(name)
		{
		}

		public static ClientExtensionReader2 GetOrCreate(string name)
		{
			ClientExtensionReader2 instance = ElementObjectRegistry.FindElement<ClientExtensionReader2>(name);
			if (instance == null)
			{
				instance = new ClientExtensionReader2(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, ClientExtensionAction action)
		{
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					string localName = xmlReader.LocalName;
					if (!(localName == "ClientExtension"))
					{
						if (!(localName == "ActionId"))
						{
							if (localName == "ExtensionId")
							{
								action.Payload = xmlReader.ReadContentAsString();
							}
						}
						else
						{
							string actionIdText = xmlReader.ReadContentAsString();
							action.ActionId = SetClientExtensionActionIdTypeParser.ParseSetClientExtensionActionIdType(actionIdText);
						}
					}
					else
					{
						this.clientExtensionReader = ClientExtensionReader.GetOrCreate("ClientExtension");
						action.Extension = this.clientExtensionReader.CreateAndRead(xmlReader.ReadSubtree());
						base.SkipAttributesOfElement(xmlReader, "ClientExtension");
					}
				}
				if (base.HasElementName)
				{
					base.AdvanceReader(xmlReader);
				}
			}
			while (base.CanReadElement(xmlReader));
		}
	}
}
