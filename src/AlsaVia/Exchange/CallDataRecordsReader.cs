/*
 * Reads a response whose CallDataRecords child holds a list of CDRData elements. Each record is
 * parsed by a CallDataRecordReader from its own subtree and collected into response.Attachments as
 * an array. Every other child is passed to the shared ResponseMessageReader2, which fills the
 * common response fields on the same object.
 */
namespace AlsaVia.Exchange {
    using System.Collections.Generic;
    using System.Xml;

    internal class CallDataRecordsReader : ElementReader<GetAttachmentsResponse> {
        /// <summary>
        /// Fetched once in the constructor with a null name and reused for every non-record child.
        /// </summary>
        private ResponseMessageReader2 responseReader;
        private CallDataRecordReader callDataRecordReader;

        public CallDataRecordsReader(string elementName) : base(elementName) {
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }

        public static CallDataRecordsReader GetInstance(string elementName) {
            CallDataRecordsReader reader = ElementObjectRegistry.FindElement<CallDataRecordsReader>(elementName);
            if (reader == null) {
                reader = new CallDataRecordsReader(elementName);
                ElementObjectRegistry.RegisterElement(reader);
            }
            return reader;
        }

        public override void ReadContent(XmlReader reader, GetAttachmentsResponse response) {
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    if (reader.LocalName == "CallDataRecords") {
                        // The collection is walked through its own subtree reader, so the loop
                        // cannot run past the collection's end.
                        XmlReader subtree = reader.ReadSubtree();
                        // A fresh list per collection means an empty collection gives an empty
                        // array rather than null.
                        List<MessageDetails> records = new List<MessageDetails>();
                        while (this.HasMoreContent(subtree)) {
                            if (reader.NodeType == XmlNodeType.Element && subtree.LocalName == "CDRData") {
                                this.callDataRecordReader = CallDataRecordReader.GetInstance("CDRData");
                                // Each record is read from a further subtree of the collection
                                // reader, so one record's reader sees only that record.
                                records.Add(this.callDataRecordReader.CreateAndRead(subtree.ReadSubtree()));
                                this.SkipAttributesOfElement(reader, "CDRData");
                            }
                            // The subtree advances on every pass, including skipped non-record
                            // nodes, so the while loop always moves forward.
                            this.AdvanceReader(subtree);
                        }
                        // A second CallDataRecords element would replace this array rather than
                        // add to it.
                        response.Attachments = records.ToArray();
                    } else {
                        // Any other element or attribute goes to the shared reader, which writes
                        // the common response fields.
                        this.responseReader.ReadContent(reader, response);
                    }
                }
                if (this.HasElementName) {
                    this.AdvanceReader(reader);
                }
            } while (this.CanReadElement(reader));
        }
    }
}
