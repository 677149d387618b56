using AlsaVia.Exchange;
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Reads one converted-id response. The xsi:type of the AlternateId element decides which id
	/// reader fills FolderId. Every other element is passed to the shared response-message reader,
	/// which fills the same object.
	/// </summary>
	internal class AlternateIdReader : ElementReader<FolderIdResponse>
	{
		public AlternateIdReader(string elementName) : base(elementName)
		{
			// Passing null as the element name gives a reader with no name of its own. It reads
			// the current node in place on behalf of this reader.
			this.responseReader = ResponseMessageReader2.GetInstance(null);
		}

		/// <summary>
		/// Readers are cached per element name through the registry, so repeated lookups return one
		/// shared instance.
		/// </summary>
		public static AlternateIdReader GetInstance(string elementName)
		{
			AlternateIdReader instance = ElementObjectRegistry.FindElement<AlternateIdReader>(elementName);
			if (instance == null)
			{
				instance = new AlternateIdReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, FolderIdResponse response)
		{
			// Moves past the wrapper element, if present, so the loop starts at its first child.
			if (this.ReadUntilElement(reader))
			{
				this.AdvanceReader(reader);
			}
			for (;;)
			{
				// Only elements and attributes are dispatched. Text, whitespace and end tags fall
				// through to the advance step.
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					string localName = reader.LocalName;
					string text;
					if (localName != null && localName == "AlternateId")
					{
						text = reader.GetAttribute("type", "http://www.w3.org/2001/XMLSchema-instance");
						// Strips a namespace prefix from xsi:type: "t:AlternateIdType" becomes
						// "AlternateIdType". A value with no colon is kept as it is.
						int num = text.IndexOf(':');
						if (num >= 0)
						{
							text = text.Substring(num + 1);
						}
						string idType = text;
						// An xsi:type that matches none of the three names assigns nothing, and
						// the AlternateId element is only skipped. If several AlternateId elements
						// appear, the last recognised one sets FolderId.
						if (idType != null)
						{
							if (!(idType == "AlternatePublicFolderIdType"))
							{
								if (!(idType == "AlternatePublicFolderItemIdType"))
								{
									if (idType == "AlternateIdType")
									{
										this.mailboxInfoReader = MailboxInfoReader.GetOrCreate("AlternateId");
										// ReadSubtree confines the nested reader to this element,
										// so it cannot read past the end of AlternateId into
										// sibling nodes.
										response.FolderId = this.mailboxInfoReader.CreateAndRead(reader.ReadSubtree());
									}
								}
								else
								{
									this.itemIdContainerReader = ItemIdContainerReader.GetOrCreate("AlternateId");
									response.FolderId = this.itemIdContainerReader.CreateAndRead(reader.ReadSubtree());
								}
							}
							else
							{
								this.folderIdReader = FolderIdReader.Create("AlternateId");
								response.FolderId = this.folderIdReader.CreateAndRead(reader.ReadSubtree());
							}
						}
						// Moves the outer reader off the AlternateId element that the subtree
						// reader consumed, so the loop does not read it again.
						this.SkipAttributesOfElement(reader, "AlternateId");
					}
					else
					{
						this.responseReader.ReadContent(reader, response);
					}
				}
				// Advances only when this reader has an element name of its own. A nameless reader
				// leaves positioning to its caller.
				if (this.HasElementName)
				{
					this.AdvanceReader(reader);
				}
				// Stops once the reader is no longer inside this element. Otherwise it keeps
				// scanning siblings.
				if (!this.CanReadElement(reader))
				{
					break;
				}
			}
		}

		private ResponseMessageReader2 responseReader;

		private FolderIdReader folderIdReader;

		private ItemIdContainerReader itemIdContainerReader;

		private MailboxInfoReader mailboxInfoReader;
	}
}
