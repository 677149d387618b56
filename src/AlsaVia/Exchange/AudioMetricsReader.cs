/*
 * Reads the children of one audio-metrics element into a StorageBreakdown. Six of them are
 * averaged metrics, and each is handed as its own subtree to an AverageValueReader fetched by that
 * element's name; the object it returns is stored on the breakdown. The seventh child is a call
 * count parsed in place. ReadContent positions the reader first, then walks node by node,
 * dispatching on LocalName and advancing until CanReadElement stops the loop.
 */
namespace AlsaVia.Exchange {
    using System;
    using System.Xml;

    internal class AudioMetricsReader : ElementReader<StorageBreakdown> {
        /// <summary>
        /// Holds only the reader fetched for the current case; it is reassigned before every use,
        /// so nothing carries over from one metric to the next.
        /// </summary>
        private AverageValueReader averageValueReader;

        public AudioMetricsReader(string elementName) : base(elementName) {
        }

        /// <summary>
        /// Asks the registry for a reader under elementName and builds and registers a new one only
        /// when FindElement returns null, so repeated calls with the same name can share one
        /// instance.
        /// </summary>
        public static AudioMetricsReader GetInstance(string elementName) {
            AudioMetricsReader reader = ElementObjectRegistry.FindElement<AudioMetricsReader>(elementName);
            if (reader == null) {
                reader = new AudioMetricsReader(elementName);
                ElementObjectRegistry.RegisterElement(reader);
            }
            return reader;
        }

        public override void ReadContent(XmlReader reader, StorageBreakdown breakdown) {
            // The reader gets one extra advance only when ReadUntilElement returns true; either
            // way the loop below starts on whatever node the reader is then on.
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            // Being a do-while, the body inspects the current node once before CanReadElement is
            // first consulted.
            do {
                // Attribute nodes go through the same switch as elements, so a metric named by an
                // attribute reaches the same case.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    // Cases are independent, so child order does not matter; a repeated child
                    // overwrites the earlier value, and unknown names are passed over.
                    switch (reader.LocalName) {
                        case "NMOS":
                            // The instance is keyed by this element's own name, so each metric can
                            // have its own registered AverageValueReader.
                            this.averageValueReader = AverageValueReader.GetInstance("NMOS");
                            // ReadSubtree limits the child reader to this element and its
                            // descendants; the target property names differ from the element
                            // names, so this switch is the only record of the mapping.
                            breakdown.Inbox = this.averageValueReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "NMOS");
                            break;
                        case "NMOSDegradation":
                            this.averageValueReader = AverageValueReader.GetInstance("NMOSDegradation");
                            breakdown.Sent = this.averageValueReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "NMOSDegradation");
                            break;
                        case "Jitter":
                            this.averageValueReader = AverageValueReader.GetInstance("Jitter");
                            breakdown.Drafts = this.averageValueReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "Jitter");
                            break;
                        case "PercentPacketLoss":
                            this.averageValueReader = AverageValueReader.GetInstance("PercentPacketLoss");
                            breakdown.Deleted = this.averageValueReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "PercentPacketLoss");
                            break;
                        case "RoundTrip":
                            this.averageValueReader = AverageValueReader.GetInstance("RoundTrip");
                            breakdown.Calendar = this.averageValueReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "RoundTrip");
                            break;
                        case "BurstLossDuration":
                            this.averageValueReader = AverageValueReader.GetInstance("BurstLossDuration");
                            breakdown.Contacts = this.averageValueReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "BurstLossDuration");
                            break;
                        case "TotalAudioQualityCallsSampled":
                            // A self-closing element leaves OtherSize unchanged; otherwise Read
                            // moves onto the text and Convert.ToInt64 parses it, e.g. "42" gives
                            // 42, throwing on non-numeric text or on a value outside the long
                            // range.
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                breakdown.OtherSize = Convert.ToInt64(reader.Value);
                            }
                            break;
                    }
                }
                // Any further move happens only while HasElementName holds; the loop ends when
                // CanReadElement returns false.
                if (this.HasElementName) {
                    this.AdvanceReader(reader);
                }
            } while (this.CanReadElement(reader));
        }
    }
}
