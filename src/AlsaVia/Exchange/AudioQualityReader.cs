/*
 * Fills an ImageMetrics from one audio quality block of an XML stream. GetInstance keeps one
 * reader per element name in ElementObjectRegistry. ReadContent walks the block's nodes, matches
 * each child by local name and stores its text in a fixed field: the quality scores in Left, Top,
 * Right and Bottom, the network figures in Width, Height, OffsetX, OffsetY and Scale, and the
 * codec in Format. Children it does not match are passed over and change nothing.
 */
namespace AlsaVia.Exchange {
    using System;
    using System.Globalization;
    using System.Xml;

    /// <summary>
    /// Maps an audio quality block onto an ImageMetrics, one single-precision field per recognised
    /// metric and the codec as text.
    /// </summary>
    internal class AudioQualityReader : ElementReader<ImageMetrics> {
        /// <summary>
        /// The element name goes to the base ElementReader, which the registry lookup and the
        /// HasElementName check in the reading loop depend on.
        /// </summary>
        public AudioQualityReader(string elementName) : base(elementName) {
        }

        /// <summary>
        /// Returns the registered reader for this element name, creating and registering one on
        /// first use.
        /// </summary>
        public static AudioQualityReader GetInstance(string elementName) {
            // If a reader is already registered under this name, that instance is returned, so
            // repeated calls share one reader.
            AudioQualityReader reader = ElementObjectRegistry.FindElement<AudioQualityReader>(elementName);
            if (reader == null) {
                reader = new AudioQualityReader(elementName);
                // Registering before returning lets the next call with the same name find this
                // instance instead of building another.
                ElementObjectRegistry.RegisterElement(reader);
            }
            return reader;
        }

        /// <summary>
        /// The caller owns the metrics object and its fields are written in place, so a field whose
        /// child element is absent keeps its earlier value.
        /// </summary>
        public override void ReadContent(XmlReader reader, ImageMetrics metrics) {
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            // As a do-while, the loop examines the current node once before CanReadElement decides
            // whether another pass follows.
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    // Matching uses LocalName, so a namespace prefix on a child does not change
                    // which field is set. If a child appears twice, the later value overwrites the
                    // earlier one.
                    switch (reader.LocalName) {
                        case "NMOS":
                            // An empty element leaves the field unchanged instead of parsing an
                            // empty string.
                            if (!reader.IsEmptyElement) {
                                // Read steps from the start tag to its content node, whose Value
                                // holds the text to convert. Text that is not a number makes the
                                // conversion throw, and the exception leaves ReadContent with only
                                // the fields set so far.
                                reader.Read();
                                // Convert.ToSingle uses the invariant culture and keeps about seven
                                // significant digits, so longer values are rounded.
                                metrics.Left = Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture);
                            }
                            break;
                        case "NMOSDegradation":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                metrics.Top = Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture);
                            }
                            break;
                        case "NMOSDegradationPacketLoss":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                metrics.Right = Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture);
                            }
                            break;
                        case "NMOSDegradationJitter":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                metrics.Bottom = Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture);
                            }
                            break;
                        case "Jitter":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                // For example, <Jitter>12.5</Jitter> gives a Width of exactly
                                // 12.5, while 0.1 is stored as the nearest float, about
                                // 0.100000001.
                                metrics.Width = Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture);
                            }
                            break;
                        case "PacketLoss":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                metrics.Height = Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture);
                            }
                            break;
                        case "RoundTrip":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                metrics.OffsetX = Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture);
                            }
                            break;
                        case "BurstDensity":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                metrics.OffsetY = Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture);
                            }
                            break;
                        case "BurstDuration":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                metrics.Scale = Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture);
                            }
                            break;
                        case "AudioCodec":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                // The codec is kept as raw text and is not parsed.
                                metrics.Format = reader.Value;
                            }
                            break;
                    }
                }
                // After a field is read, the reader still sits on that field's text node. This
                // advance moves it on before CanReadElement decides whether to continue.
                if (this.HasElementName) {
                    this.AdvanceReader(reader);
                }
            } while (this.CanReadElement(reader));
        }
    }
}
