/*
 * Fills a GetAppSubscriptionRequest from XML. ReadContent walks sibling nodes: it hands an
 * Association element's subtree to a MembershipParser for Subscription and a Master element's
 * subtree to a GroupMailboxReader for Filter. Every other element or attribute goes to the shared
 * common reader. Instances are cached per element name through GetCached.
 */
using System;
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class AssociationMasterReader : ElementReader<GetAppSubscriptionRequest>
	{
		public AssociationMasterReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}
		public static AssociationMasterReader GetCached(string elementName)
		{
			// Reuses the instance registered under this element name. Only when the lookup returns
			// null is a new one built and registered, so later lookups can share that object and
			// its fields.
			AssociationMasterReader instance = ElementObjectRegistry.FindElement<AssociationMasterReader>(elementName);
			if (instance == null)
			{
				instance = new AssociationMasterReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		public override void ReadContent(XmlReader reader, GetAppSubscriptionRequest request)
		{
			if (this.ReadUntilElement(reader))
			{
				this.AdvanceReader(reader);
			}
			// This is a do-while, so the current node is examined once before CanReadElement is
			// first checked.
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					string localName = reader.LocalName;
					if (localName == "Association")
					{
						this.membershipParser = MembershipParser.GetOrCreate("Association");
						request.Subscription = this.membershipParser.CreateAndRead(reader.ReadSubtree());
						this.SkipAttributesOfElement(reader, "Association");
					}
					else if (localName == "Master")
					{
						this.groupMailboxReader = GroupMailboxReader.GetOrCreate("Master");
						request.Filter = this.groupMailboxReader.CreateAndRead(reader.ReadSubtree());
						this.SkipAttributesOfElement(reader, "Master");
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
		private MembershipParser membershipParser;
		private GroupMailboxReader groupMailboxReader;
	}
}
