/*
 * Fills a BinaryOperation from one XML element. A RecognitionId child is parsed by a
 * RequestIdResponseReader into Source, and the base64 text of AudioData is decoded into Content.
 * Other elements go to a shared common reader. Readers are cached per element name through
 * ElementObjectRegistry.
 */
namespace AlsaVia.Exchange
{
	using System;
	using System.Xml;

	internal class RecognitionAudioReader : ElementReader<BinaryOperation>
	{
		private ReaderBase commonReader;

		private RequestIdResponseReader requestIdReader;

		/// <summary>Create a reader for the named element.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		public RecognitionAudioReader(string elementName) : base(elementName)
		{
			this.commonReader = ReaderBase.GetOrCreate(null);
		}

		/// <summary>Create or retrieve an instance of this class.</summary>
		/// <param name="elementName">Name of the element to read.</param>
		/// <returns>An instance of this class.</returns>
		public static RecognitionAudioReader GetOrCreate(string elementName)
		{
			var instance = ElementObjectRegistry.FindElement<RecognitionAudioReader>(elementName);
			if (instance == null)
			{
				instance = new RecognitionAudioReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader reader, BinaryOperation operation)
		{
			if (this.ReadUntilElement(reader))
			{
				base.AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					string name = reader.LocalName;
					// The == operator compares strings ordinally and case-sensitively, just as
					// string.Equals does in the sibling readers.
					if (name == "RecognitionId")
					{
						this.requestIdReader = RequestIdResponseReader.GetOrCreate("RecognitionId");
						operation.Source = this.requestIdReader.CreateAndRead(reader.ReadSubtree());
						base.SkipAttributesOfElement(reader, "RecognitionId");
					}
					else if (name == "AudioData")
					{
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							// Convert.FromBase64String throws FormatException on text that is not
							// valid base64, and <AudioData></AudioData> yields an empty array. For
							// example, "AQID" decodes to the three bytes 1, 2, 3.
							operation.Content = Convert.FromBase64String(reader.Value);
						}
					}
					else
					{
						this.commonReader.ReadCommonElement(reader, operation);
					}
				}
				if (this.HasElementName)
				{
					base.AdvanceReader(reader);
				}
			}
			while (this.CanReadElement(reader));
		}
	}
}
