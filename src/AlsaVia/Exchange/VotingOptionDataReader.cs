/*
 * Fills a ResponseOption from a VotingOptionData element, taking DisplayName text as Label and
 * SendPrompt text as Prompt, and marking IsEnabled true when a prompt is read.
 * VotingInformationReader collects these into its Options array.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;

namespace AlsaVia.Exchange
{
	internal class VotingOptionDataReader : ElementReader<ResponseOption>
	{
		public VotingOptionDataReader (string name) : base (name)
		{
		}

		public static VotingOptionDataReader GetOrCreate(string name)
		{
			VotingOptionDataReader votingOptionDataReader = ElementObjectRegistry.FindElement<VotingOptionDataReader>(name);
			if (votingOptionDataReader == null)
			{
				votingOptionDataReader = new VotingOptionDataReader(name);
				ElementObjectRegistry.RegisterElement(votingOptionDataReader);
			}
			return votingOptionDataReader;
		}

		public override void ReadContent(XmlReader reader, ResponseOption option)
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
					if (localName != null)
					{
						if (!(localName == "DisplayName"))
						{
							if (localName == "SendPrompt" && !reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value;
								// SendPromptParser.ParseSendPrompt turns the raw text into the
								// Prompt value; IsEnabled records that a SendPrompt was present,
								// whatever value it held.
								option.Prompt = SendPromptParser.ParseSendPrompt(value);
								option.IsEnabled = true;
							}
						}
						else
						{
							// An empty DisplayName element is skipped, leaving Label as it was;
							// otherwise Read moves to the text child and its Value becomes Label.
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value2 = reader.Value;
								option.Label = value2;
							}
						}
					}
				}
				if (this.HasElementName)
				{
					this.AdvanceReader(reader);
				}
			}
			while (this.CanReadElement(reader));
		}
	}
}
