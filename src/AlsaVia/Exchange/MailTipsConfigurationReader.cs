/*
 * Reads a mail-tips configuration element into ProtectionSettings. Scalar children are parsed with
 * Convert and written to single fields, InternalDomains is read as a collection of Domain entries
 * through DomainReader, and any other element goes to the fallback ConfigurationBaseReader
 * obtained with a null name in the constructor. Empty scalar elements leave their field unchanged.
 */
using System;
using System.Collections.Generic;
using System.Xml;
#pragma warning disable 1591

namespace AlsaVia.Exchange
{
    internal class MailTipsConfigurationReader : ElementReader<ProtectionSettings>
    {
        private ConfigurationBaseReader baseReader;
        private DomainReader domainReader;
        public MailTipsConfigurationReader(string elementName)
            : base(elementName)
        {
            // Kept for the reader's lifetime and used in the default branch for every unrecognised
            // child.
            this.baseReader = ConfigurationBaseReader.GetReader(null);
        }

        public static MailTipsConfigurationReader GetReader(string elementName)
        {
            MailTipsConfigurationReader instance = ElementObjectRegistry.FindElement<MailTipsConfigurationReader>(elementName);
            if (instance == null)
            {
                instance = new MailTipsConfigurationReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        public override void ReadContent(XmlReader reader, ProtectionSettings settings)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "MailTipsEnabled":
                            // Convert.ToBoolean accepts only "True" or "False" in any letter case,
                            // with surrounding white space allowed; "1" or "yes" throw
                            // FormatException, unlike the xs:boolean parsing in DomainReader.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string s = reader.Value;
                                settings.IsEnabled = Convert.ToBoolean(s);
                            }
                            break;
                        // Convert.ToInt32 parses with the current culture and throws on
                        // non-numeric text or values beyond Int32 range; for example "100" stores
                        // 100 in Minimum.
                        case "MaxRecipientsPerGetMailTipsRequest":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string s2 = reader.Value;
                                settings.Minimum = Convert.ToInt32(s2);
                            }
                            break;
                        case "MaxMessageSize":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string s3 = reader.Value;
                                settings.Maximum = Convert.ToInt32(s3);
                            }
                            break;
                        // Stored in Threshold; like the other integer fields it is written only
                        // when the element has text.
                        case "LargeAudienceThreshold":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string s4 = reader.Value;
                                settings.Threshold = Convert.ToInt32(s4);
                            }
                            break;
                        case "ShowExternalRecipientCount":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string s5 = reader.Value;
                                settings.IsThresholdSet = Convert.ToBoolean(s5);
                            }
                            break;
                        // The collected array replaces Exclusions outright, so an InternalDomains
                        // element with no Domain children sets an empty array rather than keeping
                        // the old one.
                        case "InternalDomains":
                            {
                                XmlReader domainsReader = reader.ReadSubtree();
                                List<ExclusionEntry> list = new List<ExclusionEntry>();
                                // HasMoreContent drives the loop over the subtree reader; each
                                // Domain child is parsed from its own nested subtree, children
                                // with other names are not stored, and AdvanceReader moves the
                                // subtree reader on every pass.
                                while (this.HasMoreContent(domainsReader))
                                {
                                    if (reader.NodeType == XmlNodeType.Element)
                                    {
                                        string childName;
                                        if ((childName = domainsReader.LocalName) != null)
                                        {
                                            if (childName == "Domain")
                                            {
                                                this.domainReader = DomainReader.GetReader("Domain");
                                                list.Add(this.domainReader.CreateAndRead(domainsReader.ReadSubtree()));
                                                this.SkipAttributesOfElement(reader, "Domain");
                                            }
                                        }
                                    }
                                    this.AdvanceReader(domainsReader);
                                }
                                settings.Exclusions = list.ToArray();
                                break;
                            }
                        case "PolicyTipsEnabled":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string s6 = reader.Value;
                                settings.IsExcludeSet = Convert.ToBoolean(s6);
                            }
                            break;
                        case "LargeAudienceCap":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string s7 = reader.Value;
                                settings.Timeout = Convert.ToInt32(s7);
                            }
                            break;
                        // Any name not listed above is handed to the fallback reader with the
                        // reader still on that node.
                        default:
                            this.baseReader.ReadContent(reader, settings);
                            break;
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
#pragma warning restore 1591
