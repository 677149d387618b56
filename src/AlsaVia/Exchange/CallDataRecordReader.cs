/*
 * Maps each child of one call data record onto a MessageDetails object. Most values are copied as
 * raw text into string properties, two times are parsed as DateTime, the duration as an int, and
 * the audio-quality child is handed as a subtree to an AudioQualityReader. Positioning and the
 * advance loop follow the same order as in the sibling readers.
 */
namespace AlsaVia.Exchange {
    using System;
    using System.Xml;

    internal class CallDataRecordReader : ElementReader<MessageDetails> {
        /// <summary>
        /// Filled by GetInstance only when an AudioQualityMetrics child appears; it is reassigned
        /// each time.
        /// </summary>
        private AudioQualityReader audioQualityReader;

        public CallDataRecordReader(string elementName) : base(elementName) {
        }

        /// <summary>
        /// Returns the reader registered under elementName, creating and registering one only on a
        /// miss.
        /// </summary>
        public static CallDataRecordReader GetInstance(string elementName) {
            CallDataRecordReader reader = ElementObjectRegistry.FindElement<CallDataRecordReader>(elementName);
            if (reader == null) {
                reader = new CallDataRecordReader(elementName);
                ElementObjectRegistry.RegisterElement(reader);
            }
            return reader;
        }

        /// <summary>
        /// Child order does not matter, since each case stands alone; a repeated child overwrites
        /// the earlier value, and names without a case are passed over.
        /// </summary>
        public override void ReadContent(XmlReader reader, MessageDetails record) {
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    switch (reader.LocalName) {
                        case "CallStartTime":
                            // Every text case first checks IsEmptyElement, so a self-closing child
                            // such as <CallType/> leaves the property as it was instead of setting
                            // an empty string.
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                // Convert.ToDateTime reads the text with the current culture, so
                                // the same string can give different dates on machines with
                                // different settings.
                                record.DateSent = Convert.ToDateTime(reader.Value);
                            }
                            break;
                        case "CallType":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                // String fields are stored exactly as read, with no trimming or
                                // validation.
                                record.Subject = reader.Value;
                            }
                            break;
                        case "CallIdentity":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                record.Body = reader.Value;
                            }
                            break;
                        case "ParentCallIdentity":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                record.Categories = reader.Value;
                            }
                            break;
                        case "UMServerName":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                record.Importance = reader.Value;
                            }
                            break;
                        case "DialPlanGuid":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                record.Sensitivity = reader.Value;
                            }
                            break;
                        case "DialPlanName":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                record.ConversationTopic = reader.Value;
                            }
                            break;
                        case "CallDuration":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                // Convert.ToInt32 turns "125" into 125; text past int.MaxValue
                                // throws OverflowException and non-numeric text throws
                                // FormatException, aborting the record.
                                record.Size = Convert.ToInt32(reader.Value);
                            }
                            break;
                        case "IPGatewayAddress":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                // The property names do not follow the element names
                                // (IPGatewayAddress goes to From), so the case labels are the only
                                // guide to the mapping.
                                record.From = reader.Value;
                            }
                            break;
                        case "IPGatewayName":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                record.Sender = reader.Value;
                            }
                            break;
                        case "GatewayGuid":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                record.ToRecipients = reader.Value;
                            }
                            break;
                        case "CalledPhoneNumber":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                // The phone numbers are kept as plain strings, so leading zeros or
                                // a plus sign survive unchanged.
                                record.CcRecipients = reader.Value;
                            }
                            break;
                        case "CallerPhoneNumber":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                record.BccRecipients = reader.Value;
                            }
                            break;
                        case "OfferResult":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                record.ReplyTo = reader.Value;
                            }
                            break;
                        case "DropCallReason":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                record.InternetMessageId = reader.Value;
                            }
                            break;
                        case "ReasonForCall":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                record.References = reader.Value;
                            }
                            break;
                        case "TransferredNumber":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                record.InReplyTo = reader.Value;
                            }
                            break;
                        case "DialedString":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                record.ParentFolderId = reader.Value;
                            }
                            break;
                        case "CallerMailboxAlias":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                record.ItemClass = reader.Value;
                            }
                            break;
                        case "CalleeMailboxAlias":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                record.Culture = reader.Value;
                            }
                            break;
                        case "CallerLegacyExchangeDN":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                record.EffectiveRights = reader.Value;
                            }
                            break;
                        case "CalleeLegacyExchangeDN":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                record.Flag = reader.Value;
                            }
                            break;
                        case "AutoAttendantName":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                record.Preview = reader.Value;
                            }
                            break;
                        case "AudioQualityMetrics":
                            // The reader is keyed by "AudioQualityMetrics", so every record shares
                            // the same registered instance.
                            this.audioQualityReader = AudioQualityReader.GetInstance("AudioQualityMetrics");
                            // ReadSubtree limits the nested reader to this child, and its result
                            // is stored in Thumbnail.
                            record.Thumbnail = this.audioQualityReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "AudioQualityMetrics");
                            break;
                        case "CreationTime":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                // Parsed the same culture-dependent way as CallStartTime, but
                                // stored in a separate property, DateReceived.
                                record.DateReceived = Convert.ToDateTime(reader.Value);
                            }
                            break;
                    }
                }
                // The reader advances here only while HasElementName holds; CanReadElement decides
                // whether another node is examined.
                if (this.HasElementName) {
                    this.AdvanceReader(reader);
                }
            } while (this.CanReadElement(reader));
        }
    }
}
