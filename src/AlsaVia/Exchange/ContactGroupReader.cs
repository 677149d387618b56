/*
 * Fills an AcceptSharingInvitationData from XML by walking the current element's nodes and handing
 * every element or attribute node to a ContactItemReader, which writes into the same object.
 * Instances come from the element registry: one is looked up per name and created and registered
 * only when missing.
 */
using System;

namespace AlsaVia.Exchange
{
	internal class ContactGroupReader:ElementReader<AcceptSharingInvitationData>
	{
		private ContactItemReader _cir_ContactItemReader;

		public ContactGroupReader(string xmlName):base(xmlName)
		{
			_cir_ContactItemReader = ContactItemReader.GetInstance(null);
		}
		
		public static ContactGroupReader GetInstance(string xmlName)
		{
			ContactGroupReader _ret = ElementObjectRegistry.FindElement<ContactGroupReader>(xmlName);
			if(_ret == null) 
			{ 
			 	_ret = new ContactGroupReader(xmlName);
			 	ElementObjectRegistry.RegisterElement(_ret);
			}
			return _ret;
		}
	
		public override void ReadContent(System.Xml.XmlReader XmlReaderData, AcceptSharingInvitationData _AcceptSharingInvitationData)
		{
			if(ReadUntilElement(XmlReaderData))
			{
				AdvanceReader(XmlReaderData);
			}

			do
			{
				if (XmlReaderData.NodeType == System.Xml.XmlNodeType.Element || XmlReaderData.NodeType == System.Xml.XmlNodeType.Attribute)
				{
					// Passing the object here compiles only because AcceptSharingInvitationData is
					// assignable to ContactItem.
					_cir_ContactItemReader.ReadContent(XmlReaderData,_AcceptSharingInvitationData);
				}
				if (HasElementName)
				{
					AdvanceReader(XmlReaderData);
				}
			} while (CanReadElement(XmlReaderData));
		}
	}
}
