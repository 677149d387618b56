/*
 * Reads one raw-counters element into a StorageUsageEntry. Nine integer call counters and a date
 * are parsed in place, and the nested averages element is read by an AudioMetricsReader into
 * entry.Breakdown. Control follows the shared pattern: position, dispatch on LocalName, advance
 * while CanReadElement allows.
 */
namespace AlsaVia.Exchange {
    using System;
    using System.Xml;

    internal class CallCountersReader : ElementReader<StorageUsageEntry> {
        /// <summary>
        /// Set just before its single use in the AudioMetricsAverages case.
        /// </summary>
        private AudioMetricsReader audioMetricsReader;

        public CallCountersReader(string elementName) : base(elementName) {
        }

        /// <summary>
        /// Looks the reader up by elementName and registers a new one only when none is found.
        /// </summary>
        public static CallCountersReader GetInstance(string elementName) {
            CallCountersReader reader = ElementObjectRegistry.FindElement<CallCountersReader>(elementName);
            if (reader == null) {
                reader = new CallCountersReader(elementName);
                ElementObjectRegistry.RegisterElement(reader);
            }
            return reader;
        }

        public override void ReadContent(XmlReader reader, StorageUsageEntry entry) {
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            do {
                // Elements and attributes share the switch; unknown names fall through, and a
                // repeated counter keeps its last value.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    switch (reader.LocalName) {
                        case "AutoAttendantCalls":
                            // A self-closing counter leaves its property unchanged; otherwise the
                            // text node's Value is parsed.
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                // Convert.ToInt64 uses the current culture and throws
                                // FormatException on text such as "abc" and OverflowException
                                // beyond the long range; an element with an open and a close tag
                                // but no text reaches the end tag, whose empty Value also throws.
                                entry.TotalSize = Convert.ToInt64(reader.Value);
                            }
                            break;
                        case "FailedCalls":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                entry.ItemCount = Convert.ToInt64(reader.Value);
                            }
                            break;
                        case "FaxCalls":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                entry.DeletedCount = Convert.ToInt64(reader.Value);
                            }
                            break;
                        case "MissedCalls":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                entry.ArchiveSize = Convert.ToInt64(reader.Value);
                            }
                            break;
                        case "OtherCalls":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                entry.RecoverableSize = Convert.ToInt64(reader.Value);
                            }
                            break;
                        case "OutboundCalls":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                // The property names do not follow the element names, so the case
                                // labels are the authoritative mapping; here OutboundCalls ends up
                                // in QuotaLimit.
                                entry.QuotaLimit = Convert.ToInt64(reader.Value);
                            }
                            break;
                        case "SubscriberAccessCalls":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                entry.WarningLimit = Convert.ToInt64(reader.Value);
                            }
                            break;
                        case "VoiceMailCalls":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                entry.SendLimit = Convert.ToInt64(reader.Value);
                            }
                            break;
                        case "TotalCalls":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                entry.ReceiveLimit = Convert.ToInt64(reader.Value);
                            }
                            break;
                        case "Date":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                // Convert.ToDateTime parses with the current culture, so a date
                                // such as "03/04/2020" may read as March or April depending on the
                                // machine running this.
                                entry.LastUpdated = Convert.ToDateTime(reader.Value);
                            }
                            break;
                        case "AudioMetricsAverages":
                            // The nested reader is registered under "AudioMetricsAverages" and is
                            // shared by every counters element that contains one.
                            this.audioMetricsReader = AudioMetricsReader.GetInstance("AudioMetricsAverages");
                            // Only this child element's subtree is passed in, and the returned
                            // breakdown replaces any earlier value.
                            entry.Breakdown = this.audioMetricsReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "AudioMetricsAverages");
                            break;
                    }
                }
                // The outer reader moves only when HasElementName is true, and the loop repeats
                // while CanReadElement does.
                if (this.HasElementName) {
                    this.AdvanceReader(reader);
                }
            } while (this.CanReadElement(reader));
        }
    }
}
