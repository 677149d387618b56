/*
 * Parses a people-view response into an ItemIdListResponse. ReadContent walks sibling nodes. A
 * People element yields one entry per Persona child through PersonaReader, three counters are read
 * as integers, and any other element goes to a ResponseMessageReader2 fetched once in the
 * constructor. Instances are cached by name in ElementObjectRegistry.
 */
using System;
using System.Collections.Generic;


namespace AlsaVia.Exchange
{
    using System.Xml;

    /// <summary>
    /// Reads a people view response.
    /// </summary>
    internal class PeopleViewReader : AlsaVia.Exchange.ElementReader<AlsaVia.Exchange.ItemIdListResponse>
    {
        /// <summary>
        /// Receives every element name the switch does not list, sharing the same XmlReader and
        /// response object.
        /// </summary>
        private ResponseMessageReader2 responseReader;

        /// <summary>
        /// Holds the reader last obtained from PersonaReader.Create, reassigned on each Persona
        /// child.
        /// </summary>
        private PersonaReader personaReader;

        /// <summary>
        /// Initializes a new instance of the <see cref="PeopleViewReader" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public PeopleViewReader(string name)
            : base(name)
        {
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }

        /// <summary>
        /// Gets the specified PeopleViewReader.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>PeopleViewReader.</returns>
        public static PeopleViewReader GetPeopleViewReader(string name)
        {
            // A reader already registered under this name is returned as is; otherwise a new one
            // is built and registered.
            PeopleViewReader element = ElementObjectRegistry.FindElement<PeopleViewReader>(name);
            if (element == null)
            {
                element = new PeopleViewReader(name);
                ElementObjectRegistry.RegisterElement(element);
            }

            return element;
        }

        /// <summary>
        /// Load element from xml reader.
        /// </summary>
        /// <param name="reader">Xml reader.</param>
        /// <param name="response">Loaded element item.</param>
        public override void ReadContent(System.Xml.XmlReader reader, AlsaVia.Exchange.ItemIdListResponse response)
        {
            // A true result from ReadUntilElement moves the reader one node further before
            // dispatch begins.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }

            do
            {
                // Only element and attribute nodes are dispatched. Other node types go straight to
                // the advance step.
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "People":
                            {
                                // Persona children are read from their own subtrees into a
                                // RuleFolder list. Other child names add nothing.
                                XmlReader peopleReader = reader.ReadSubtree();
                                List<RuleFolder> people = new List<RuleFolder>();

                                while (this.HasMoreContent(peopleReader))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        string localName = peopleReader.LocalName;
                                        if (localName == "Persona")
                                        {
                                            this.personaReader = PersonaReader.Create("Persona");
                                            people.Add(this.personaReader.CreateAndRead(peopleReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "Persona");
                                        }
                                    }

                                    this.AdvanceReader(peopleReader);
                                }

                                // Replaces ItemIds in document order; no Persona children leaves
                                // an empty array, not null.
                                response.ItemIds = people.ToArray();
                            }

                            break;
                        case "TotalNumberOfPeopleInView":
                            // TotalNumberOfPeopleInView is parsed with Convert.ToInt32 into
                            // TotalItems, and HasMore is set to true. "40" gives TotalItems 40,
                            // while a self-closing element leaves both unchanged.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string totalText = reader.Value;
                                response.TotalItems = Convert.ToInt32(totalText);
                                response.HasMore = true;
                            }

                            break;
                        case "FirstMatchingRowIndex":
                            // FirstMatchingRowIndex is parsed as an integer into Offset, and
                            // IsSorted is set to true.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string matchingText = reader.Value;
                                response.Offset = Convert.ToInt32(matchingText);
                                response.IsSorted = true;
                            }

                            break;
                        case "FirstLoadedRowIndex":
                            // FirstLoadedRowIndex is parsed as an integer into PageSize, and
                            // IsComplete is set to true. Non-numeric text throws FormatException.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string loadedText = reader.Value;
                                response.PageSize = Convert.ToInt32(loadedText);
                                response.IsComplete = true;
                            }

                            break;
                        default:
                            // Unmatched names are handed to the shared response reader with the
                            // same response.
                            this.responseReader.ReadContent(reader, response);
                            break;
                    }
                }

                // The reader is advanced only when HasElementName is true. The loop ends once
                // CanReadElement returns false.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
