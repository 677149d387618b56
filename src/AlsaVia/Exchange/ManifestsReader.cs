using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Reads a ChunkedDataResponse. Each "Manifest" under "Manifests" is base64-decoded into one
	/// entry of Chunks.
	/// </summary>
	internal class ManifestsReader : ElementReader<ChunkedDataResponse>
	{
		private ResponseMessageReader2 responseReader;
		
		public ManifestsReader (string elementName) : base(elementName)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		/// <summary>
		/// Returns the registered reader for this element name, creating and registering it on
		/// first use.
		/// </summary>
		public static ManifestsReader GetOrCreate(string elementName)
		{
			ManifestsReader reader = ElementObjectRegistry.FindElement<ManifestsReader>(elementName);
			if (reader == null)
			{
				reader = new ManifestsReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent (System.Xml.XmlReader xmlReader, ChunkedDataResponse response)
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
		                case "Manifests":
			                {
				                XmlReader manifests_subtree = xmlReader.ReadSubtree();
				                List<byte[]> manifests = new List<byte[]>();
				                // The loop is bounded by the Manifests subtree. With no Manifest
				                // children, Chunks becomes an empty array.
				                while (HasMoreContent (manifests_subtree))
				                {
					                if (xmlReader.NodeType == XmlNodeType.Element)
                                    {
                                        string LocalName = manifests_subtree.LocalName;
		                                if (LocalName != null && LocalName == "Manifest" )
		                                {
			                                manifests_subtree.Read();
			                                string manifest = manifests_subtree.Value;
			                                // Convert.FromBase64String throws FormatException on
			                                // invalid base64, which ends the whole read. For
			                                // example, "AQID" decodes to the three bytes 1, 2, 3.
			                                manifests.Add(Convert.FromBase64String(manifest));
		                                }

					                }   
					                AdvanceReader (manifests_subtree);
				                }				    
				                response.Chunks = manifests.ToArray();
				                break;
			                }
		                default:
			                {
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
