/*
 * Serializes a set of response and record objects to XML. Each writer class pairs one model type
 * with an element name and a namespace. Instances come from a registry-backed GetOrCreate, so one
 * writer per namespace/name key is reused across calls. Each WriteXml opens the writer's own
 * element when ElementName is set, writes children in a fixed order, and closes the element again.
 * Response writers first hand the instance to a shared ResponseMessageSerializer2 for the common
 * content. They then add their own fields, nested objects or collection wrappers, fetching child
 * writers from the same registry on demand.
 */
using AlsaVia.Exchange;
using System.Xml;
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Writes a SizeMetric as two double-valued children in the shared types namespace: Bytes goes
    /// out under TotalValue and Percent under TotalCount. It holds no state beyond the element name
    /// and namespace passed to the base class.
    /// </summary>
    internal class CallTotalsWriter : ElementWriter<SizeMetric>
    {
        /// <summary>
        /// Only stores the name and namespace through the base; callers normally go through
        /// GetOrCreate so that one instance per key is reused.
        /// </summary>
        public CallTotalsWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Factory method for returning an instance of this Xml writer.
        /// </summary>
        public static CallTotalsWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // The registry key joins namespace and element name with a slash. A namespace N and
            // the name "CDRData" give "N/CDRData". A null name gives "N/", because interpolation
            // renders null as empty, so wrapper-less and named instances get distinct keys.
            var key = $"{xmlNamespace}/{elementName}";

            // has this class been instantiated before?
            var xmlWriter = NamespacedObjectRegistry.FindObject<CallTotalsWriter>(key);
            // On a miss, a fresh writer is built and handed to the registry. RegisterObject
            // receives only the object, so later lookups by this key hit only if the registry
            // files it under the same namespace/name pair.
            if (xmlWriter == null)
            {
                // class has not yet been instantiated, so create a new instance
                xmlWriter = new CallTotalsWriter(elementName, xmlNamespace);

                // store the object for later use
                NamespacedObjectRegistry.RegisterObject(xmlWriter);
            }

            return xmlWriter;
        }
        /// <summary>
        /// The caller owns the XmlWriter and its position. This method adds at most one element of
        /// its own and leaves the writer at the same nesting depth it found.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter xmlWriter, SizeMetric instance)
        {
            // A null ElementName means the children are written straight into whatever element the
            // caller has open. The prefix for a named wrapper comes from the namespace registry
            // rather than being fixed here.
            if (ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

            // The order of these two calls sets the order of TotalValue and TotalCount in the
            // output; swapping them changes the document a schema-bound reader sees.
            ValueWriter.WriteDoubleXml(xmlWriter, instance.Bytes, "TotalValue", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteDoubleXml(xmlWriter, instance.Percent, "TotalCount", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            // Uses the same condition as the start tag, so start and end stay paired. Changing one
            // without the other would leave an element unclosed or close the caller's element
            // instead.
            if (ElementName != null)
                xmlWriter.WriteEndElement();
        }
    }

    /// <summary>
    /// Serializes a GetAttachmentsResponse in two parts. The common response content comes first.
    /// Its Attachments collection follows as a CallDataRecords list with one CDRData child per
    /// entry.
    /// </summary>
    internal class CallDataRecordsWriter : ElementWriter<GetAttachmentsResponse>
    {
        /// <summary>
        /// Shared serializer for the content every response type here carries. It is fetched once
        /// per writer in the constructor with no element name, so it adds no wrapper of its own.
        /// </summary>
        private ResponseMessageSerializer2 _responseMessageSerializer;

        /// <summary>
        /// Holds the last child writer fetched inside WriteXml; it is reassigned on each loop pass
        /// and read nowhere else.
        /// </summary>
        private CallDataWriter _callDataWriter;

        public CallDataRecordsWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            // Passing null as the element name keys the registry entry as "namespace/". It also
            // makes the shared serializer emit its fields inside this writer's element rather than
            // in one of its own.
            _responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Factory method for returning an instance of this Xml writer.
        /// </summary>
        public static CallDataRecordsWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // Uses the same key scheme as every factory here. A null element name for this writer
            // yields "namespace/", so a wrapper-less CallDataRecordsWriter is cached separately
            // from a named one.
            var key = $"{xmlNamespace}/{elementName}";

            // has this class been instantiated before?
            var xmlWriter = NamespacedObjectRegistry.FindObject<CallDataRecordsWriter>(key);
            if (xmlWriter == null)
            {
                // class has not yet been instantiated, so create a new instance
                xmlWriter = new CallDataRecordsWriter(elementName, xmlNamespace);

                // store the object for later use
                NamespacedObjectRegistry.RegisterObject(xmlWriter);
            }

            return xmlWriter;
        }
        /// <summary>
        /// With a name set, the output shape is: &lt;prefix:Name&gt;, then the common content, then
        /// the optional &lt;m:CallDataRecords&gt; list, then &lt;/prefix:Name&gt;.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter xmlWriter, GetAttachmentsResponse instance)
        {
            if (ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

            // Runs before the list so that the shared response fields precede CallDataRecords;
            // moving it below would change the element order.
            _responseMessageSerializer.WriteContent(xmlWriter, instance);

            // A null Attachments collection omits the list element entirely. An empty non-null one
            // still writes an empty CallDataRecords element, since the start and end tags are
            // written regardless of item count.
            if (instance.Attachments is object)
            {
                // The list wrapper uses a fixed "m" prefix and the messages namespace, unlike the
                // outer element, whose prefix is looked up.
                xmlWriter.WriteStartElement("m", "CallDataRecords", "http://schemas.microsoft.com/exchange/services/2006/messages");

                // Items are written in the collection's enumeration order, each as a sibling under
                // CallDataRecords.
                foreach (var cDRData in instance.Attachments)
                {
                    // The lookup runs on every pass but always with the same name and namespace,
                    // so after the first pass the registry returns the same CallDataWriter. Each
                    // item becomes its own CDRData element in the types namespace.
                    _callDataWriter = CallDataWriter.GetOrCreate("CDRData", "http://schemas.microsoft.com/exchange/services/2006/types");

                    _callDataWriter.WriteXml(xmlWriter, cDRData);
                }
                // Closes CallDataRecords before the optional outer end tag so the nesting stays
                // correct.
                xmlWriter.WriteEndElement();
            }

            if (ElementName != null)
                xmlWriter.WriteEndElement();
        }
    }

    /// <summary>
    /// Writes one MessageDetails as a call data record by mapping its properties onto differently
    /// named elements, e.g. Subject to CallType, Body to CallIdentity and Size to CallDuration. The
    /// mapping lives only in the call sequence of WriteXml.
    /// </summary>
    internal class CallDataWriter : ElementWriter<MessageDetails>
    {
        /// <summary>
        /// Holds the last AudioQualityWriter fetched; it is set only when Thumbnail is present.
        /// </summary>
        private AudioQualityWriter _audioQualityWriter;

        public CallDataWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Factory method for returning an instance of this Xml writer.
        /// </summary>
        public static CallDataWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            var key = $"{xmlNamespace}/{elementName}";

            // has this class been instantiated before?
            var xmlWriter = NamespacedObjectRegistry.FindObject<CallDataWriter>(key);
            if (xmlWriter == null)
            {
                // class has not yet been instantiated, so create a new instance
                xmlWriter = new CallDataWriter(elementName, xmlNamespace);

                // store the object for later use
                NamespacedObjectRegistry.RegisterObject(xmlWriter);
            }

            return xmlWriter;
        }
        /// <summary>
        /// Emits a run of simple values, an optional nested metrics element and then CreationTime,
        /// all in the types namespace. The order of calls here is the element order in the output.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter xmlWriter, MessageDetails instance)
        {
            if (ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

            // DateSent is written through the date-time writer as CallStartTime, the first child
            // of the record.
            ValueWriter.WriteDateTimeXml(xmlWriter, instance.DateSent, "CallStartTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            // The string fields from here down are matched to elements purely by position. Check
            // the property-to-element pairing, not the names, when editing a line.
            ValueWriter.WriteStringXml(xmlWriter, instance.Subject, "CallType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteStringXml(xmlWriter, instance.Body, "CallIdentity", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteStringXml(xmlWriter, instance.Categories, "ParentCallIdentity", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteStringXml(xmlWriter, instance.Importance, "UMServerName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteStringXml(xmlWriter, instance.Sensitivity, "DialPlanGuid", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteStringXml(xmlWriter, instance.ConversationTopic, "DialPlanName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            // Size is the only integer in this run and goes out through WriteIntXml as
            // CallDuration. The other fields between CallType and AutoAttendantName are strings.
            ValueWriter.WriteIntXml(xmlWriter, instance.Size, "CallDuration", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteStringXml(xmlWriter, instance.From, "IPGatewayAddress", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteStringXml(xmlWriter, instance.Sender, "IPGatewayName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteStringXml(xmlWriter, instance.ToRecipients, "GatewayGuid", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteStringXml(xmlWriter, instance.CcRecipients, "CalledPhoneNumber", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteStringXml(xmlWriter, instance.BccRecipients, "CallerPhoneNumber", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteStringXml(xmlWriter, instance.ReplyTo, "OfferResult", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteStringXml(xmlWriter, instance.InternetMessageId, "DropCallReason", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteStringXml(xmlWriter, instance.References, "ReasonForCall", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteStringXml(xmlWriter, instance.InReplyTo, "TransferredNumber", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteStringXml(xmlWriter, instance.ParentFolderId, "DialedString", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteStringXml(xmlWriter, instance.ItemClass, "CallerMailboxAlias", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteStringXml(xmlWriter, instance.Culture, "CalleeMailboxAlias", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteStringXml(xmlWriter, instance.EffectiveRights, "CallerLegacyExchangeDN", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteStringXml(xmlWriter, instance.Flag, "CalleeLegacyExchangeDN", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteStringXml(xmlWriter, instance.Preview, "AutoAttendantName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            // The nested metrics are written only when Thumbnail is non-null. Otherwise no
            // AudioQualityMetrics element appears, and CreationTime directly follows
            // AutoAttendantName.
            if (instance.Thumbnail is object)
            {
                // Fetched with a fixed name and namespace, so every record shares one registered
                // AudioQualityWriter.
                _audioQualityWriter = AudioQualityWriter.GetOrCreate("AudioQualityMetrics", "http://schemas.microsoft.com/exchange/services/2006/types");

                _audioQualityWriter.WriteXml(xmlWriter, instance.Thumbnail);
            }

            // CreationTime comes from DateReceived and is written after the optional metrics, so
            // it stays last whether or not the metrics are present.
            ValueWriter.WriteDateTimeXml(xmlWriter, instance.DateReceived, "CreationTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            if (ElementName != null)
                xmlWriter.WriteEndElement();
        }
    }

    /// <summary>
    /// Writes an ImageMetrics as audio quality values: nine doubles mapped by position (Left to
    /// NMOS, Top to NMOSDegradation, through to Scale as BurstDuration), followed by Format as the
    /// string AudioCodec.
    /// </summary>
    internal class AudioQualityWriter : ElementWriter<ImageMetrics>
    {
        public AudioQualityWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Factory method for returning an instance of this Xml writer.
        /// </summary>
        public static AudioQualityWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // Key example: the record writer asks for "AudioQualityMetrics" in the types
            // namespace, giving the key "types-namespace/AudioQualityMetrics".
            var key = $"{xmlNamespace}/{elementName}";

            // has this class been instantiated before?
            var xmlWriter = NamespacedObjectRegistry.FindObject<AudioQualityWriter>(key);
            if (xmlWriter == null)
            {
                // class has not yet been instantiated, so create a new instance
                xmlWriter = new AudioQualityWriter(elementName, xmlNamespace);

                // store the object for later use
                NamespacedObjectRegistry.RegisterObject(xmlWriter);
            }

            return xmlWriter;
        }
        /// <summary>
        /// There are no collections or nested writers here; the output is a flat list of children
        /// under the optional wrapper.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter xmlWriter, ImageMetrics instance)
        {
            if (ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

            // The four NMOS-related values come from Left, Top, Right and Bottom, in that order.
            // Keep the calls in this sequence to keep the output order.
            ValueWriter.WriteDoubleXml(xmlWriter, instance.Left, "NMOS", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteDoubleXml(xmlWriter, instance.Top, "NMOSDegradation", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteDoubleXml(xmlWriter, instance.Right, "NMOSDegradationPacketLoss", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteDoubleXml(xmlWriter, instance.Bottom, "NMOSDegradationJitter", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            // Width, Height, OffsetX, OffsetY and Scale feed Jitter, PacketLoss, RoundTrip,
            // BurstDensity and BurstDuration respectively.
            ValueWriter.WriteDoubleXml(xmlWriter, instance.Width, "Jitter", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteDoubleXml(xmlWriter, instance.Height, "PacketLoss", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteDoubleXml(xmlWriter, instance.OffsetX, "RoundTrip", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteDoubleXml(xmlWriter, instance.OffsetY, "BurstDensity", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteDoubleXml(xmlWriter, instance.Scale, "BurstDuration", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            // AudioCodec is the only string child and is written last.
            ValueWriter.WriteStringXml(xmlWriter, instance.Format, "AudioCodec", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            if (ElementName != null)
                xmlWriter.WriteEndElement();
        }
    }

    /// <summary>
    /// Writes a GetUserAvailabilityResponse using only the shared response content; it adds no
    /// children of its own.
    /// </summary>
    internal class ItemResponseWriter : ElementWriter<GetUserAvailabilityResponse>
    {
        private ResponseMessageSerializer2 _responseMessageSerializer;

        public ItemResponseWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            // Uses the same null-named shared serializer as the other response writers, registered
            // under "namespace/" for this writer's namespace.
            _responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Factory method for returning an instance of this Xml writer.
        /// </summary>
        public static ItemResponseWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            var key = $"{xmlNamespace}/{elementName}";

            // has this class been instantiated before?
            var xmlWriter = NamespacedObjectRegistry.FindObject<ItemResponseWriter>(key);
            if (xmlWriter == null)
            {
                // class has not yet been instantiated, so create a new instance
                xmlWriter = new ItemResponseWriter(elementName, xmlNamespace);

                // store the object for later use
                NamespacedObjectRegistry.RegisterObject(xmlWriter);
            }

            return xmlWriter;
        }
        /// <summary>
        /// The output is the optional wrapper around whatever
        /// ResponseMessageSerializer2.WriteContent emits for this instance.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter xmlWriter, GetUserAvailabilityResponse instance)
        {
            if (ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

            _responseMessageSerializer.WriteContent(xmlWriter, instance);

            if (ElementName != null)
                xmlWriter.WriteEndElement();
        }
    }

    /// <summary>
    /// Writes a ResolveNamesResponse as the shared response content followed by at most one
    /// RecognitionResult element built from its Resolution.
    /// </summary>
    internal class RecognitionResultContainerWriter : ElementWriter<ResolveNamesResponse>
    {
        private ResponseMessageSerializer2 _responseMessageSerializer;

        /// <summary>
        /// Set inside WriteXml only when Resolution is present.
        /// </summary>
        private RecognitionResultWriter _recognitionResultWriter;

        public RecognitionResultContainerWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            _responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Factory method for returning an instance of this Xml writer.
        /// </summary>
        public static RecognitionResultContainerWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            var key = $"{xmlNamespace}/{elementName}";

            // has this class been instantiated before?
            var xmlWriter = NamespacedObjectRegistry.FindObject<RecognitionResultContainerWriter>(key);
            if (xmlWriter == null)
            {
                // class has not yet been instantiated, so create a new instance
                xmlWriter = new RecognitionResultContainerWriter(elementName, xmlNamespace);

                // store the object for later use
                NamespacedObjectRegistry.RegisterObject(xmlWriter);
            }

            return xmlWriter;
        }
        /// <summary>
        /// Unlike the list writers, the single nested value gets no extra wrapper; the child
        /// writer's own element is the only layer.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter xmlWriter, ResolveNamesResponse instance)
        {
            if (ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

            _responseMessageSerializer.WriteContent(xmlWriter, instance);

            // A null Resolution leaves the output with just the shared response content.
            if (instance.Resolution is object)
            {
                // The child element is named RecognitionResult in the messages namespace, while
                // the child's own Result field goes to the types namespace.
                _recognitionResultWriter = RecognitionResultWriter.GetOrCreate("RecognitionResult", "http://schemas.microsoft.com/exchange/services/2006/messages");

                _recognitionResultWriter.WriteXml(xmlWriter, instance.Resolution);
            }

            if (ElementName != null)
                xmlWriter.WriteEndElement();
        }
    }

    /// <summary>
    /// Writes a ResolvedName as a single Result string taken from Mailbox.
    /// </summary>
    internal class RecognitionResultWriter : ElementWriter<ResolvedName>
    {
        public RecognitionResultWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Factory method for returning an instance of this Xml writer.
        /// </summary>
        public static RecognitionResultWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            var key = $"{xmlNamespace}/{elementName}";

            // has this class been instantiated before?
            var xmlWriter = NamespacedObjectRegistry.FindObject<RecognitionResultWriter>(key);
            if (xmlWriter == null)
            {
                // class has not yet been instantiated, so create a new instance
                xmlWriter = new RecognitionResultWriter(elementName, xmlNamespace);

                // store the object for later use
                NamespacedObjectRegistry.RegisterObject(xmlWriter);
            }

            return xmlWriter;
        }
        public override void WriteXml(System.Xml.XmlWriter xmlWriter, ResolvedName instance)
        {
            if (ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

            // Passes WriteOptions.NameOnly instead of the Default2 used by most fields in this
            // file; the effect is decided inside ValueWriter.
            ValueWriter.WriteStringXml(xmlWriter, instance.Mailbox, "Result", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);

            if (ElementName != null)
                xmlWriter.WriteEndElement();
        }
    }

    /// <summary>
    /// Writes an ExpandDlResponse as the shared response content followed by a RecognitionId
    /// element built from Group when it is present.
    /// </summary>
    internal class RecognitionIdContainerWriter : ElementWriter<ExpandDlResponse>
    {
        private ResponseMessageSerializer2 _responseMessageSerializer;

        private RecognitionIdWriter _recognitionIdWriter;

        public RecognitionIdContainerWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            _responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Factory method for returning an instance of this Xml writer.
        /// </summary>
        public static RecognitionIdContainerWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            var key = $"{xmlNamespace}/{elementName}";

            // has this class been instantiated before?
            var xmlWriter = NamespacedObjectRegistry.FindObject<RecognitionIdContainerWriter>(key);
            if (xmlWriter == null)
            {
                // class has not yet been instantiated, so create a new instance
                xmlWriter = new RecognitionIdContainerWriter(elementName, xmlNamespace);

                // store the object for later use
                NamespacedObjectRegistry.RegisterObject(xmlWriter);
            }

            return xmlWriter;
        }
        /// <summary>
        /// Mirrors the recognition result writer: common content first, nested element second.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter xmlWriter, ExpandDlResponse instance)
        {
            if (ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

            _responseMessageSerializer.WriteContent(xmlWriter, instance);

            // A null Group skips the nested element; no placeholder is written.
            if (instance.Group is object)
            {
                // The registry key here is the messages namespace joined with "RecognitionId".
                _recognitionIdWriter = RecognitionIdWriter.GetOrCreate("RecognitionId", "http://schemas.microsoft.com/exchange/services/2006/messages");

                _recognitionIdWriter.WriteXml(xmlWriter, instance.Group);
            }

            if (ElementName != null)
                xmlWriter.WriteEndElement();
        }
    }

    /// <summary>
    /// Writes a DistributionGroup as a single RequestId string taken from GroupName.
    /// </summary>
    internal class RecognitionIdWriter : ElementWriter<DistributionGroup>
    {
        public RecognitionIdWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Factory method for returning an instance of this Xml writer.
        /// </summary>
        public static RecognitionIdWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            var key = $"{xmlNamespace}/{elementName}";

            // has this class been instantiated before?
            var xmlWriter = NamespacedObjectRegistry.FindObject<RecognitionIdWriter>(key);
            if (xmlWriter == null)
            {
                // class has not yet been instantiated, so create a new instance
                xmlWriter = new RecognitionIdWriter(elementName, xmlNamespace);

                // store the object for later use
                NamespacedObjectRegistry.RegisterObject(xmlWriter);
            }

            return xmlWriter;
        }
        public override void WriteXml(System.Xml.XmlWriter xmlWriter, DistributionGroup instance)
        {
            if (ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

            // Uses NameOnly, like the Result writer above, rather than Default2.
            ValueWriter.WriteStringXml(xmlWriter, instance.GroupName, "RequestId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);

            if (ElementName != null)
                xmlWriter.WriteEndElement();
        }
    }

    /// <summary>
    /// Writes a DownloadItemsResponse as the shared response content, then HasChanged from
    /// IsComplete, then PictureData from Content.
    /// </summary>
    internal class PictureInfoWriter : ElementWriter<DownloadItemsResponse>
    {
        private ResponseMessageSerializer2 _responseMessageSerializer;

        public PictureInfoWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            _responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Factory method for returning an instance of this Xml writer.
        /// </summary>
        public static PictureInfoWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            var key = $"{xmlNamespace}/{elementName}";

            // has this class been instantiated before?
            var xmlWriter = NamespacedObjectRegistry.FindObject<PictureInfoWriter>(key);
            if (xmlWriter == null)
            {
                // class has not yet been instantiated, so create a new instance
                xmlWriter = new PictureInfoWriter(elementName, xmlNamespace);

                // store the object for later use
                NamespacedObjectRegistry.RegisterObject(xmlWriter);
            }

            return xmlWriter;
        }
        /// <summary>
        /// Both of this writer's own children go to the messages namespace, not the types namespace
        /// used by the record and metrics writers.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter xmlWriter, DownloadItemsResponse instance)
        {
            if (ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

            _responseMessageSerializer.WriteContent(xmlWriter, instance);

            // The boolean comes from IsComplete and is written before the binary data.
            ValueWriter.WriteBooleanXml(xmlWriter, instance.IsComplete, "HasChanged", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            // Content is written through the base64 writer, so the binary payload becomes base64
            // text inside PictureData.
            ValueWriter.WriteBase64BinaryXml(xmlWriter, instance.Content, "PictureData", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            if (ElementName != null)
                xmlWriter.WriteEndElement();
        }
    }

    /// <summary>
    /// Writes a FindRetentionPoliciesResponse as the shared content followed by a
    /// RetentionPolicyTags list with one RetentionPolicyTag per entry of Policies.
    /// </summary>
    internal class RetentionPolicyContainerWriter : ElementWriter<FindRetentionPoliciesResponse>
    {
        private ResponseMessageSerializer2 _responseMessageSerializer;

        /// <summary>
        /// Holds the last tag writer fetched in the loop; it is reassigned on each pass.
        /// </summary>
        private RetentionPolicyTagWriter _retentionPolicyTagWriter;

        public RetentionPolicyContainerWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            _responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Factory method for returning an instance of this Xml writer.
        /// </summary>
        public static RetentionPolicyContainerWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            var key = $"{xmlNamespace}/{elementName}";

            // has this class been instantiated before?
            var xmlWriter = NamespacedObjectRegistry.FindObject<RetentionPolicyContainerWriter>(key);
            if (xmlWriter == null)
            {
                // class has not yet been instantiated, so create a new instance
                xmlWriter = new RetentionPolicyContainerWriter(elementName, xmlNamespace);

                // store the object for later use
                NamespacedObjectRegistry.RegisterObject(xmlWriter);
            }

            return xmlWriter;
        }
        /// <summary>
        /// Same layout as the call data records writer: common content, then an optional list whose
        /// wrapper carries the fixed "m" prefix.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter xmlWriter, FindRetentionPoliciesResponse instance)
        {
            if (ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

            _responseMessageSerializer.WriteContent(xmlWriter, instance);

            // A null Policies omits the list; an empty collection yields an empty
            // RetentionPolicyTags element.
            if (instance.Policies is object)
            {
                xmlWriter.WriteStartElement("m", "RetentionPolicyTags", "http://schemas.microsoft.com/exchange/services/2006/messages");

                foreach (var retentionPolicyTag in instance.Policies)
                {
                    // The repeated lookup uses a constant key, so it returns the same registered
                    // writer after the first pass.
                    _retentionPolicyTagWriter = RetentionPolicyTagWriter.GetOrCreate("RetentionPolicyTag", "http://schemas.microsoft.com/exchange/services/2006/types");

                    _retentionPolicyTagWriter.WriteXml(xmlWriter, retentionPolicyTag);
                }
                // Closes the list wrapper opened above, before the optional outer end tag.
                xmlWriter.WriteEndElement();
            }

            if (ElementName != null)
                xmlWriter.WriteEndElement();
        }
    }

    /// <summary>
    /// Writes a RetentionPolicy as nine children: three strings, an int, two enums and three
    /// booleans. The element names differ from the property names, e.g. PolicyId goes to
    /// DisplayName and PolicyName to RetentionId.
    /// </summary>
    internal class RetentionPolicyTagWriter : ElementWriter<RetentionPolicy>
    {
        public RetentionPolicyTagWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Factory method for returning an instance of this Xml writer.
        /// </summary>
        public static RetentionPolicyTagWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            var key = $"{xmlNamespace}/{elementName}";

            // has this class been instantiated before?
            var xmlWriter = NamespacedObjectRegistry.FindObject<RetentionPolicyTagWriter>(key);
            if (xmlWriter == null)
            {
                // class has not yet been instantiated, so create a new instance
                xmlWriter = new RetentionPolicyTagWriter(elementName, xmlNamespace);

                // store the object for later use
                NamespacedObjectRegistry.RegisterObject(xmlWriter);
            }

            return xmlWriter;
        }
        /// <summary>
        /// Element order follows the call order below, and the output is flat with no nested
        /// writers.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter xmlWriter, RetentionPolicy instance)
        {
            if (ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

            // PolicyId feeds DisplayName and PolicyName feeds RetentionId. The property names
            // don't match the element names, so follow the code when changing either side.
            ValueWriter.WriteStringXml(xmlWriter, instance.PolicyId, "DisplayName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteStringXml(xmlWriter, instance.PolicyName, "RetentionId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            // RetentionDays goes through the integer writer as RetentionPeriod.
            ValueWriter.WriteIntXml(xmlWriter, instance.RetentionDays, "RetentionPeriod", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            // FolderType and Action are written through WriteEnumXml as Type and RetentionAction;
            // the text for each enum value is produced by ValueWriter.
            ValueWriter.WriteEnumXml(xmlWriter, instance.FolderType, "Type", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteEnumXml(xmlWriter, instance.Action, "RetentionAction", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            // Comment becomes Description and sits between the enums and the booleans.
            ValueWriter.WriteStringXml(xmlWriter, instance.Comment, "Description", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            // Three booleans close the element: IsVisible, then OptedInto from IsOptional, then
            // IsArchive.
            ValueWriter.WriteBooleanXml(xmlWriter, instance.IsVisible, "IsVisible", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteBooleanXml(xmlWriter, instance.IsOptional, "OptedInto", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteBooleanXml(xmlWriter, instance.IsArchive, "IsArchive", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            if (ElementName != null)
                xmlWriter.WriteEndElement();
        }
    }

    /// <summary>
    /// Writes a SyncFolderResponse with only the shared response content under the optional
    /// wrapper.
    /// </summary>
    internal class SimpleItemWriter : ElementWriter<SyncFolderResponse>
    {
        private ResponseMessageSerializer2 _responseMessageSerializer;

        public SimpleItemWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            _responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Factory method for returning an instance of this Xml writer.
        /// </summary>
        public static SimpleItemWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            var key = $"{xmlNamespace}/{elementName}";

            // has this class been instantiated before?
            var xmlWriter = NamespacedObjectRegistry.FindObject<SimpleItemWriter>(key);
            if (xmlWriter == null)
            {
                // class has not yet been instantiated, so create a new instance
                xmlWriter = new SimpleItemWriter(elementName, xmlNamespace);

                // store the object for later use
                NamespacedObjectRegistry.RegisterObject(xmlWriter);
            }

            return xmlWriter;
        }
        /// <summary>
        /// Writes no fields of its own, so any change to this output belongs in
        /// ResponseMessageSerializer2.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter xmlWriter, SyncFolderResponse instance)
        {
            if (ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

            _responseMessageSerializer.WriteContent(xmlWriter, instance);

            if (ElementName != null)
                xmlWriter.WriteEndElement();
        }
    }

    /// <summary>
    /// Same shape as the sync folder writer, for SyncItemsResponse.
    /// </summary>
    internal class SimpleElementWriter : ElementWriter<SyncItemsResponse>
    {
        private ResponseMessageSerializer2 _responseMessageSerializer;

        public SimpleElementWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            _responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Factory method for returning an instance of this Xml writer.
        /// </summary>
        public static SimpleElementWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            var key = $"{xmlNamespace}/{elementName}";

            // has this class been instantiated before?
            var xmlWriter = NamespacedObjectRegistry.FindObject<SimpleElementWriter>(key);
            if (xmlWriter == null)
            {
                // class has not yet been instantiated, so create a new instance
                xmlWriter = new SimpleElementWriter(elementName, xmlNamespace);

                // store the object for later use
                NamespacedObjectRegistry.RegisterObject(xmlWriter);
            }

            return xmlWriter;
        }
        /// <summary>
        /// The output is the shared content, wrapped when ElementName is set and unwrapped when it
        /// is null.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter xmlWriter, SyncItemsResponse instance)
        {
            if (ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

            _responseMessageSerializer.WriteContent(xmlWriter, instance);

            if (ElementName != null)
                xmlWriter.WriteEndElement();
        }
    }

    /// <summary>
    /// Writes a CopyItemsResponse using only the shared response content.
    /// </summary>
    internal class SimpleValueWriter : ElementWriter<CopyItemsResponse>
    {
        private ResponseMessageSerializer2 _responseMessageSerializer;

        public SimpleValueWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            _responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Factory method for returning an instance of this Xml writer.
        /// </summary>
        public static SimpleValueWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            var key = $"{xmlNamespace}/{elementName}";

            // has this class been instantiated before?
            var xmlWriter = NamespacedObjectRegistry.FindObject<SimpleValueWriter>(key);
            if (xmlWriter == null)
            {
                // class has not yet been instantiated, so create a new instance
                xmlWriter = new SimpleValueWriter(elementName, xmlNamespace);

                // store the object for later use
                NamespacedObjectRegistry.RegisterObject(xmlWriter);
            }

            return xmlWriter;
        }
        /// <summary>
        /// Adds nothing beyond the optional wrapper and WriteContent.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter xmlWriter, CopyItemsResponse instance)
        {
            if (ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

            _responseMessageSerializer.WriteContent(xmlWriter, instance);

            if (ElementName != null)
                xmlWriter.WriteEndElement();
        }
    }

    /// <summary>
    /// Writes a MoveItemsResponse using only the shared response content.
    /// </summary>
    internal class SimpleContentWriter : ElementWriter<MoveItemsResponse>
    {
        private ResponseMessageSerializer2 _responseMessageSerializer;

        public SimpleContentWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            _responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Factory method for returning an instance of this Xml writer.
        /// </summary>
        public static SimpleContentWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            var key = $"{xmlNamespace}/{elementName}";

            // has this class been instantiated before?
            var xmlWriter = NamespacedObjectRegistry.FindObject<SimpleContentWriter>(key);
            if (xmlWriter == null)
            {
                // class has not yet been instantiated, so create a new instance
                xmlWriter = new SimpleContentWriter(elementName, xmlNamespace);

                // store the object for later use
                NamespacedObjectRegistry.RegisterObject(xmlWriter);
            }

            return xmlWriter;
        }
        /// <summary>
        /// Same pass-through shape as the copy writer.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter xmlWriter, MoveItemsResponse instance)
        {
            if (ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

            _responseMessageSerializer.WriteContent(xmlWriter, instance);

            if (ElementName != null)
                xmlWriter.WriteEndElement();
        }
    }

    /// <summary>
    /// Writes an ArchiveItemsResponse using only the shared response content.
    /// </summary>
    internal class SimpleDataWriter : ElementWriter<ArchiveItemsResponse>
    {
        private ResponseMessageSerializer2 _responseMessageSerializer;

        public SimpleDataWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            _responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Factory method for returning an instance of this Xml writer.
        /// </summary>
        public static SimpleDataWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            var key = $"{xmlNamespace}/{elementName}";

            // has this class been instantiated before?
            var xmlWriter = NamespacedObjectRegistry.FindObject<SimpleDataWriter>(key);
            if (xmlWriter == null)
            {
                // class has not yet been instantiated, so create a new instance
                xmlWriter = new SimpleDataWriter(elementName, xmlNamespace);

                // store the object for later use
                NamespacedObjectRegistry.RegisterObject(xmlWriter);
            }

            return xmlWriter;
        }
        /// <summary>
        /// Same pass-through shape; the output structure matches the other content-only writers
        /// apart from the element name and the input type.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter xmlWriter, ArchiveItemsResponse instance)
        {
            if (ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

            _responseMessageSerializer.WriteContent(xmlWriter, instance);

            if (ElementName != null)
                xmlWriter.WriteEndElement();
        }
    }

    /// <summary>
    /// Writes a GetRulesResponse as the shared response content followed by an ImItemList element
    /// built from RuleSet when it is present.
    /// </summary>
    internal class ImListContainerWriter : ElementWriter<GetRulesResponse>
    {
        private ResponseMessageSerializer2 _responseMessageSerializer;

        /// <summary>
        /// Assigned only when RuleSet is non-null.
        /// </summary>
        private ImItemListWriter _imItemListWriter;

        public ImListContainerWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            _responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Factory method for returning an instance of this Xml writer.
        /// </summary>
        public static ImListContainerWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            var key = $"{xmlNamespace}/{elementName}";

            // has this class been instantiated before?
            var xmlWriter = NamespacedObjectRegistry.FindObject<ImListContainerWriter>(key);
            if (xmlWriter == null)
            {
                // class has not yet been instantiated, so create a new instance
                xmlWriter = new ImListContainerWriter(elementName, xmlNamespace);

                // store the object for later use
                NamespacedObjectRegistry.RegisterObject(xmlWriter);
            }

            return xmlWriter;
        }
        /// <summary>
        /// Nesting runs three levels deep from here: this writer, then ImItemListWriter for the
        /// RuleSet, then ImGroupWriter for each rule.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter xmlWriter, GetRulesResponse instance)
        {
            if (ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

            _responseMessageSerializer.WriteContent(xmlWriter, instance);

            // A null RuleSet leaves only the common response content.
            if (instance.RuleSet is object)
            {
                // ImItemList is named in the messages namespace, while the lists inside it use the
                // types namespace.
                _imItemListWriter = ImItemListWriter.GetOrCreate("ImItemList", "http://schemas.microsoft.com/exchange/services/2006/messages");

                _imItemListWriter.WriteXml(xmlWriter, instance.RuleSet);
            }

            if (ElementName != null)
                xmlWriter.WriteEndElement();
        }
    }

    /// <summary>
    /// Writes a RuleSet as two optional lists: Groups from Rules via ImGroupWriter, then Personas
    /// from Folders via PersonaElement.
    /// </summary>
    internal class ImItemListWriter : ElementWriter<RuleSet>
    {
        /// <summary>
        /// Holds the group writer from the last loop pass.
        /// </summary>
        private ImGroupWriter _imGroupWriter;

        /// <summary>
        /// Holds the persona writer from the last loop pass.
        /// </summary>
        private PersonaElement _personaElement;

        public ImItemListWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Factory method for returning an instance of this Xml writer.
        /// </summary>
        public static ImItemListWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            var key = $"{xmlNamespace}/{elementName}";

            // has this class been instantiated before?
            var xmlWriter = NamespacedObjectRegistry.FindObject<ImItemListWriter>(key);
            if (xmlWriter == null)
            {
                // class has not yet been instantiated, so create a new instance
                xmlWriter = new ImItemListWriter(elementName, xmlNamespace);

                // store the object for later use
                NamespacedObjectRegistry.RegisterObject(xmlWriter);
            }

            return xmlWriter;
        }
        /// <summary>
        /// Groups always precedes Personas when both exist, and either list may be absent on its
        /// own.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter xmlWriter, RuleSet instance)
        {
            if (ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

            // A null Rules skips Groups, while an empty Rules still writes an empty Groups
            // element.
            if (instance.Rules is object)
            {
                // Uses a fixed "t" prefix with the types namespace for the wrapper.
                xmlWriter.WriteStartElement("t", "Groups", "http://schemas.microsoft.com/exchange/services/2006/types");

                foreach (var imGroup in instance.Rules)
                {
                    _imGroupWriter = ImGroupWriter.GetOrCreate("ImGroup", "http://schemas.microsoft.com/exchange/services/2006/types");

                    _imGroupWriter.WriteXml(xmlWriter, imGroup);
                }
                xmlWriter.WriteEndElement();
            }

            // Folders is handled like Rules: null omits Personas, and an empty collection writes
            // Personas with no children.
            if (instance.Folders is object)
            {
                xmlWriter.WriteStartElement("t", "Personas", "http://schemas.microsoft.com/exchange/services/2006/types");

                foreach (var persona in instance.Folders)
                {
                    // Obtained through PersonaElement's own GetOrCreate, using "Persona" and the
                    // types namespace.
                    _personaElement = PersonaElement.GetOrCreate("Persona", "http://schemas.microsoft.com/exchange/services/2006/types");

                    // Calls WriteContents rather than WriteXml; whatever element structure each
                    // persona gets is decided by PersonaElement.
                    _personaElement.WriteContents(xmlWriter, persona);
                }
                xmlWriter.WriteEndElement();
            }

            // Closes the optional ImItemList wrapper after both lists.
            if (ElementName != null)
                xmlWriter.WriteEndElement();
        }
    }

    /// <summary>
    /// Writes a Rule as an IM group in this order: DisplayName from RuleId, GroupType from
    /// RuleName, an optional store id, an optional member key list, optional extended properties,
    /// then SmtpAddress from Action.
    /// </summary>
    internal class ImGroupWriter : ElementWriter<Rule>
    {
        /// <summary>
        /// Reused for two different element names below, so it ends up holding whichever
        /// ItemIdWriter was fetched last.
        /// </summary>
        private ItemIdWriter _itemIdWriter;

        /// <summary>
        /// Set only when Conditions is present; it comes from GetCached rather than GetOrCreate.
        /// </summary>
        private ExtendedPropertiesSerializer _extendedPropertiesSerializer;

        public ImGroupWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Factory method for returning an instance of this Xml writer.
        /// </summary>
        public static ImGroupWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            var key = $"{xmlNamespace}/{elementName}";

            // has this class been instantiated before?
            var xmlWriter = NamespacedObjectRegistry.FindObject<ImGroupWriter>(key);
            if (xmlWriter == null)
            {
                // class has not yet been instantiated, so create a new instance
                xmlWriter = new ImGroupWriter(elementName, xmlNamespace);

                // store the object for later use
                NamespacedObjectRegistry.RegisterObject(xmlWriter);
            }

            return xmlWriter;
        }
        /// <summary>
        /// Each optional part is skipped on null, so the smallest output is DisplayName, GroupType
        /// and SmtpAddress.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter xmlWriter, Rule instance)
        {
            if (ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

            ValueWriter.WriteStringXml(xmlWriter, instance.RuleId, "DisplayName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            ValueWriter.WriteStringXml(xmlWriter, instance.RuleName, "GroupType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            // Sender becomes the single ExchangeStoreId child when present.
            if (instance.Sender is object)
            {
                // The name "ExchangeStoreId" gives a different registry key from "ItemId" below,
                // so two separate ItemIdWriter instances exist, one per element name.
                _itemIdWriter = ItemIdWriter.GetOrCreate("ExchangeStoreId", "http://schemas.microsoft.com/exchange/services/2006/types");

                _itemIdWriter.WriteXml(xmlWriter, instance.Sender);
            }

            // A null Recipients omits MemberCorrelationKey, while an empty collection writes it
            // with no children.
            if (instance.Recipients is object)
            {
                xmlWriter.WriteStartElement("t", "MemberCorrelationKey", "http://schemas.microsoft.com/exchange/services/2006/types");

                foreach (var mailboxGuid in instance.Recipients)
                {
                    // Each entry is written as an ItemId child inside MemberCorrelationKey, in
                    // enumeration order.
                    _itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");

                    _itemIdWriter.WriteXml(xmlWriter, mailboxGuid);
                }
                xmlWriter.WriteEndElement();
            }

            // Extended properties are written from Conditions only when it is non-null.
            if (instance.Conditions is object)
            {
                // GetCached takes a name and namespace the same way the GetOrCreate methods do.
                _extendedPropertiesSerializer = ExtendedPropertiesSerializer.GetCached("ExtendedProperties", "http://schemas.microsoft.com/exchange/services/2006/types");

                _extendedPropertiesSerializer.WriteXml(xmlWriter, instance.Conditions);
            }

            // SmtpAddress is written last, after all the optional parts, and its value comes from
            // Action.
            ValueWriter.WriteStringXml(xmlWriter, instance.Action, "SmtpAddress", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            if (ElementName != null)
                xmlWriter.WriteEndElement();
        }
    }
}
