using AlsaVia.Exchange;
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Reads a response wrapper. Only a ResponseMessage child is used; any other element is passed
	/// over without effect.
	/// </summary>
	internal class ResponseMessageReader : ElementReader<ResponseEnvelope>
	{
		public ResponseMessageReader(string elementName) : base(elementName)
		{
		}

		public static ResponseMessageReader GetInstance(string elementName)
		{
			ResponseMessageReader instance = ElementObjectRegistry.FindElement<ResponseMessageReader>(elementName);
			if (instance == null)
			{
				instance = new ResponseMessageReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, ResponseEnvelope envelope)
		{
			if (this.ReadUntilElement(reader))
			{
				this.AdvanceReader(reader);
			}
			for (;;)
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					string localName = reader.LocalName;
					string name = localName;
					if (localName != null && name == "ResponseMessage")
					{
						// The named reader is fetched from the registry each time, so the same
						// cached instance is reused across calls.
						this.responseMessageReader = ResponseMessageReader2.GetInstance("ResponseMessage");
						// A later ResponseMessage replaces the earlier one, so the envelope keeps
						// only the last.
						envelope.Response = this.responseMessageReader.CreateAndRead(reader.ReadSubtree());
						// Moves the outer reader past the element consumed through ReadSubtree
						// before the loop advances.
						this.SkipAttributesOfElement(reader, "ResponseMessage");
					}
				}
				if (this.HasElementName)
				{
					this.AdvanceReader(reader);
				}
				if (!this.CanReadElement(reader))
				{
					break;
				}
			}
		}

		private ResponseMessageReader2 responseMessageReader;
	}
}
