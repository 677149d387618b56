/*
 * Reads a GetServiceOwnerRequest. A TokenRequests element is walked child by child, each
 * TokenRequest child is parsed by a ClientAccessTokenReader, and the results are stored as the
 * Owners array. Other elements or attributes go to the common reader, and GetCached keeps one
 * instance per element name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class TokenRequestsReader : ElementReader<GetServiceOwnerRequest>
	{
		public TokenRequestsReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}
		public static TokenRequestsReader GetCached(string elementName)
		{
			TokenRequestsReader instance = ElementObjectRegistry.FindElement<TokenRequestsReader>(elementName);
			if (instance == null)
			{
				instance = new TokenRequestsReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}
		public override void ReadContent(XmlReader reader, GetServiceOwnerRequest request)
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
					if (localName == "TokenRequests")
					{
						XmlReader subtree = reader.ReadSubtree();
						// Owners is replaced by this list's array. A TokenRequests element with no
						// TokenRequest children therefore gives an empty Owners array, and a
						// second TokenRequests element overwrites the first.
						List<TokenRequest> list = new List<TokenRequest>();
						while (this.HasMoreContent(subtree))
						{
							if (reader.NodeType == XmlNodeType.Element)
							{
								string childName = subtree.LocalName;
								if (childName == "TokenRequest")
								{
									this.tokenReader = ClientAccessTokenReader.GetOrCreate("TokenRequest");
									list.Add(this.tokenReader.CreateAndRead(subtree.ReadSubtree()));
									this.SkipAttributesOfElement(reader, "TokenRequest");
								}
							}
							this.AdvanceReader(subtree);
						}
						request.Owners = list.ToArray();
					}
					else
					{
						this.commonReader.ReadCommonElement(reader, request);
					}
				}
				// The main reader moves on only when HasElementName is true; CanReadElement then
				// decides whether another sibling is read.
				if (this.HasElementName)
				{
					this.AdvanceReader(reader);
				}
			}
			while (this.CanReadElement(reader));
		}
		private ReaderBase commonReader;
		private ClientAccessTokenReader tokenReader;
	}
}
