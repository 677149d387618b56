using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// A concrete implementation of <see cref="ElementReader{T}" />,
	/// which deserializes a <see cref="GetGroupMembersRequest" /> from XML.
	/// </summary>
	/// 
	/// <remarks>
	/// <para>
	/// This class is a singleton object, which can be retrieved via <see cref="GetInstance" />.
	/// </para>
	/// </remarks>
	internal class PromptNamesReader2 : ElementReader<GetGroupMembersRequest>
	{
		/// <summary>
		/// Shared fallback reader for children that no case names.
		/// </summary>
		private ReaderBase other;
		
		/// <summary>
		/// Initializes the processor.
		/// </summary>
		/// <param name="key">A unique key to the object for the table.</param>
		public PromptNamesReader2(string key)
			: base(key)
		{
			// A null key gives the shared fallback instance.
			other = ReaderBase.GetOrCreate(null);
		}

		/// <summary>
		/// Returns an instance of the singleton object <see cref="PromptNamesReader2" /> with the indicated key.
		/// </summary>
		/// <param name="key">A unique key to the object.</param>
		/// <returns>A singleton object.</returns>
		public static PromptNamesReader2 GetInstance(string key)
		{
			// Creates and registers the reader only on the first request for a key.
			PromptNamesReader2 p = ElementObjectRegistry.FindElement<PromptNamesReader2>(key);
			if (p == null)
			{
				p = new PromptNamesReader2(key);
				ElementObjectRegistry.RegisterElement(p);
			}
			return p;
		}

		/// <summary>
		/// Method that deserializes a <see cref="GetGroupMembersRequest" /> XML element.
		/// </summary>
		/// <param name="xmlReader">The <see cref="XmlReader" /> with which to read the XML element.</param>
		/// <param name="xmlObject">The uninitalized object to fill.</param>
		public override void ReadContent(XmlReader xmlReader, GetGroupMembersRequest xmlObject)
		{
			// When this returns true, skips the start tag so the loop starts on the first child.
			if (this.ReadUntilElement(xmlReader))
			{
				this.AdvanceReader(xmlReader);
			}

			// The body runs at least once.
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					switch (xmlReader.LocalName)
					{
						case "ConfigurationObject":
							// An empty element leaves GroupAddress unchanged.
							if (!xmlReader.IsEmptyElement)
							{
								xmlReader.Read();
								string value = xmlReader.Value;
								xmlObject.GroupAddress = value;
							}
							break;
						case "PromptNames":
							{
								// The subtree reader keeps the inner loop inside PromptNames.
								XmlReader subReader = xmlReader.ReadSubtree();
								// Entries are kept in document order with duplicates; an empty
								// container gives an empty array, not null.
								List<string> containerList = new List<string>();
								while (this.HasMoreContent(subReader))
								{
									if (xmlReader.NodeType == XmlNodeType.Element)
									{
										switch (subReader.LocalName)
										{
											// Only children named String are collected; other
											// children are stepped over.
											case "String":
												// This moves from the String start tag onto its text
												// node.
												subReader.Read();
												string value = subReader.Value;
												containerList.Add(value);
												break;
										}
									}

									this.AdvanceReader(subReader);
								}
								// Replaces any Members value set earlier.
								xmlObject.Members = containerList.ToArray();
							}
							break;
						default:
							{
								// Any other child goes to the shared fallback reader.
								other.ReadCommonElement(xmlReader, xmlObject);
							}
							break;
					}
				}

				// The reader advances only when this reader has an element name.
				if (this.HasElementName)
				{
					this.AdvanceReader(xmlReader);
				}
			}
			while (this.CanReadElement(xmlReader));
		}
	}
}
