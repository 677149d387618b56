/*
 * Reads one header into a NameValuePair: a HeaderName element or attribute supplies Name, and any
 * text node met while walking the element supplies Value. The instance is shared through the
 * element registry.
 */
using System;

namespace AlsaVia.Exchange
{
	internal class HeaderReader2:ElementReader<NameValuePair>
	{
		public HeaderReader2(string xmlName):base(xmlName)
		{
			
		}
		
		public static HeaderReader2 GetInstance(string xmlName)
		{
			HeaderReader2 _ret = ElementObjectRegistry.FindElement<HeaderReader2>(xmlName);
			if(_ret == null) 
			{ 
			 	_ret = new HeaderReader2(xmlName);
			 	ElementObjectRegistry.RegisterElement(_ret);
			}
			return _ret;
		}
	
		public override void ReadContent(System.Xml.XmlReader XmlReaderData, NameValuePair _NameValuePairData)
		{
			if(ReadUntilElement(XmlReaderData))
			{
				AdvanceReader(XmlReaderData);
			}

			do
			{
				if (XmlReaderData.NodeType == System.Xml.XmlNodeType.Element || XmlReaderData.NodeType == System.Xml.XmlNodeType.Attribute)
				{
					if (XmlReaderData.LocalName == "HeaderName")
					{
						// On an attribute node, ReadContentAsString returns the attribute's value.
						_NameValuePairData.Name = XmlReaderData.ReadContentAsString();
					}
				}
				if (XmlReaderData.NodeType == System.Xml.XmlNodeType.Text)
				{
					// Each text node overwrites Value, so when there are several text nodes the
					// last one is kept.
					_NameValuePairData.Value = XmlReaderData.Value;
				}
				if (HasElementName)
				{
					AdvanceReader(XmlReaderData);
				}
			} while (CanReadElement(XmlReaderData));
		}
	}
}
