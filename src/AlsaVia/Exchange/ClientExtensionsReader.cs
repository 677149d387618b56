using System;
using System.Collections.Generic;
using System.Xml;


namespace AlsaVia.Exchange
{
	/// <summary>
	/// Reads a ClientExtensionsResponse. Each "ClientExtension" is parsed into Extensions, the
	/// "RawMasterTableXml" text goes into Version, and other elements go to the shared
	/// response-message reader.
	/// </summary>
	internal class ClientExtensionsReader : ElementReader<ClientExtensionsResponse>
	{
		private ResponseMessageReader2 responseReader;
		private ClientExtensionReader clientExtensionReader;
		
		public ClientExtensionsReader (string elementName) : base(elementName)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		/// <summary>
		/// Returns the registered reader for this element name, or creates and registers one.
		/// </summary>
		public static ClientExtensionsReader GetOrCreate(string elementName)
		{
			ClientExtensionsReader reader = ElementObjectRegistry.FindElement<ClientExtensionsReader>(elementName);
			if (reader == null)
			{
				reader = new ClientExtensionsReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent (System.Xml.XmlReader xmlReader, ClientExtensionsResponse response)
		{
		    if (ReadUntilElement(xmlReader))
            {
                AdvanceReader (xmlReader);	
            }

		    do
			{
				if( xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
	                switch (xmlReader.LocalName)
	                {
		                case "ClientExtensions":
			                {
				                XmlReader clientextensions_subtree = xmlReader.ReadSubtree();
				                List<ClientExtension> clientextensions = new List<ClientExtension>();
				                // The loop is bounded by the ClientExtensions subtree. With no
				                // ClientExtension children, Extensions is an empty array.
				                while (HasMoreContent (clientextensions_subtree))
				                {
					                if (xmlReader.NodeType == XmlNodeType.Element)
					                {
		                                switch (clientextensions_subtree.LocalName)
		                                {
			                                case "ClientExtension":
				                                {
					                                clientExtensionReader = ClientExtensionReader.GetOrCreate("ClientExtension");
					                                // Each ClientExtension is read from its own nested
					                                // subtree, so the shared reader cannot run into the
					                                // next sibling.
					                                clientextensions.Add(clientExtensionReader.CreateAndRead(clientextensions_subtree.ReadSubtree()));
					                                SkipAttributesOfElement (xmlReader, "ClientExtension");
					                                break;
				                                }
		                                }
					                }   
					                AdvanceReader (clientextensions_subtree);
				                }				    
				                // Each read replaces Extensions as a whole rather than adding to
				                // an earlier array.
				                response.Extensions = clientextensions.ToArray();
				                break;
			                }
		                case "RawMasterTableXml":
			                {
				                // The RawMasterTableXml element holds one text node, so only its
				                // first text value is stored; an empty element leaves Version
				                // unchanged.
				                if (!xmlReader.IsEmptyElement)
				                {
					                xmlReader.Read();
					                string value = xmlReader.Value;
					                response.Version = value;
				                }
				                break;
			                }
		                default:
			                {
				                // Any other element fills the common response fields on the same
				                // object.
				                responseReader.ReadContent(xmlReader, response);
				                break;
			                }
	                }
				}
				if (HasElementName)
                { 
                    AdvanceReader (xmlReader);
                }
			}
			while (CanReadElement (xmlReader));
		}        
	}
}
