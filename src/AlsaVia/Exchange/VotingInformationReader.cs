/*
 * Fills a ResponseOptionSet from a VotingInformation element: VotingResponse text goes to Default,
 * and the VotingOptionData children of UserOptions are read through a VotingOptionDataReader into
 * the Options array. MessageReader stores the result in the item's ResponseOptions.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace AlsaVia.Exchange
{
	internal class VotingInformationReader : ElementReader<ResponseOptionSet>
	{
		/// <summary>
		/// Reassigned to the reader looked up under VotingOptionData each time such a child is
		/// found.
		/// </summary>
		private VotingOptionDataReader optionReader;

		public VotingInformationReader (string name) : base (name)
		{
		}

		public static VotingInformationReader GetOrCreate(string name)
		{
			VotingInformationReader votingInformationReader = ElementObjectRegistry.FindElement<VotingInformationReader>(name);
			if (votingInformationReader == null)
			{
				votingInformationReader = new VotingInformationReader(name);
				ElementObjectRegistry.RegisterElement(votingInformationReader);
			}
			return votingInformationReader;
		}

		public override void ReadContent(XmlReader reader, ResponseOptionSet voting)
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
						if (!(localName == "UserOptions"))
						{
							// The empty-element test is part of the match, so <VotingResponse/>
							// leaves Default as it was.
							if (localName == "VotingResponse" && !reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value;
								voting.Default = value;
							}
						}
						else
						{
							// A subtree reader limits the walk to UserOptions; AdvanceReader steps
							// it on every pass while HasMoreContent reports more, and a matched
							// option is parsed from its own nested subtree.
							XmlReader subtree = reader.ReadSubtree();
							List<ResponseOption> options = new List<ResponseOption>();
							while (this.HasMoreContent(subtree))
							{
								if (reader.NodeType == XmlNodeType.Element)
								{
									string childName = subtree.LocalName;
									if (childName != null && childName == "VotingOptionData")
									{
										this.optionReader = VotingOptionDataReader.GetOrCreate("VotingOptionData");
										options.Add(this.optionReader.CreateAndRead(subtree.ReadSubtree()));
										this.SkipAttributesOfElement(reader, "VotingOptionData");
									}
								}
								this.AdvanceReader(subtree);
							}
							// Options is replaced by a new array even when no option was read,
							// giving a zero-length array rather than null.
							voting.Options = options.ToArray();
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
