/*
 * Fills a MailTipDetails from the children of a mail-tips element. Two children, RecipientAddress
 * and OutOfOffice, are complex and are read by child readers over their own subtrees. The rest are
 * text values converted in place, and most numeric or boolean ones also set a companion flag to
 * true so callers can tell the value was present. Create reuses or registers the instance for an
 * element name. ReadContent loops over nodes, advancing when HasElementName is true and stopping
 * once CanReadElement returns false; names not in the switch are passed over.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    ///		属性开成员访问者类型，完成 
    ///		<see cref="MailTipDetails"/>
    ///		类型的反序列化。
    /// </summary>
    internal class MailTipsReader : ElementReader<MailTipDetails>
    {
        /// <summary>
        ///		成员访问者类型的成员变量。
        /// </summary>
        private EmailAddressParser addressParser;
        /// <summary>
        ///		成员访问者类型的成员变量。
        /// </summary>
        private OutOfOfficeReader outOfOfficeReader;
        /// <summary>
        ///		<see cref="MailTipsReader"/>
        ///		类型的构造函数。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public MailTipsReader(string elementName)
            : base(elementName)
        {
        }
        /// <summary>
        ///		获取 
        ///		<see cref="MailTipsReader"/>
        ///		类型的实例。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public static MailTipsReader Create(string elementName)
        {
            MailTipsReader instance = ElementObjectRegistry.FindElement<MailTipsReader>(elementName);
            if (instance == null)
            {
                instance = new MailTipsReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        /// <summary>
        ///		从指定读取器读取并反序列化 
        ///		<see cref="MailTipDetails"/>
        ///		对象。
        /// </summary>
        /// <param name="reader">
        ///		读取器。
        /// </param>
        /// <param name="details">
        ///		<see cref="MailTipDetails"/>
        ///		实例。
        /// </param>
        public override void ReadContent(XmlReader reader, MailTipDetails details)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            string customTipText;
            string mailboxFullText;
            string tipTypesText;
            string totalCountText;
            string externalCountText;
            string maxSizeText;
            string restrictedText;
            string moderatedText;
            string invalidText;
            string scopeText;
            while (true)
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    // Only the local name is compared, so these names match in any namespace, and
                    // a repeated element overwrites the value taken from the earlier one.
                    switch (reader.LocalName)
                    {
                        case "RecipientAddress":
                            // The address parser comes from EmailAddressParser.GetOrCreate under
                            // the name RecipientAddress and reads only this element's subtree into
                            // details.Recipient; the field keeps the last parser fetched.
                            this.addressParser = EmailAddressParser.GetOrCreate("RecipientAddress");
                            details.Recipient = addressParser.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "RecipientAddress");
                            break;
                        // PendingMailTips text goes through MailTipTypesParser, so the accepted
                        // spellings are decided by that parser, not by this reader.
                        case "PendingMailTips":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                tipTypesText = reader.Value;
                                details.TipTypes = MailTipTypesParser.ParseMailTipTypes(tipTypesText);
                            }
                            break;
                        // The OutOfOffice subtree is handed to an OutOfOfficeReader, which in turn
                        // reads its ReplyBody and Duration children; the result replaces
                        // details.Oof.
                        case "OutOfOffice":
                            this.outOfOfficeReader = OutOfOfficeReader.Create("OutOfOffice");
                            details.Oof = outOfOfficeReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "OutOfOffice");
                            break;
                        // Every value case from here on follows one shape. A self-closing element
                        // is skipped and leaves both the value and any flag as they were;
                        // otherwise Read moves onto the text node and its Value is converted.
                        case "MailboxFull":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                mailboxFullText = reader.Value;
                                // Convert.ToBoolean takes "true" or "false" in any letter case,
                                // with surrounding spaces allowed, but throws FormatException on
                                // "1" or "0". IsEnabled is set true only on this path.
                                details.HasMessage = Convert.ToBoolean(mailboxFullText);
                                details.IsEnabled = true;
                            }
                            break;
                        case "CustomMailTip":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                customTipText = reader.Value;
                                // CustomMailTip is stored as raw text, with no conversion and no
                                // companion flag.
                                details.Text = customTipText;
                            }
                            break;
                        case "TotalMemberCount":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                totalCountText = reader.Value;
                                // Convert.ToInt32 accepts an optional sign and digits, so "25"
                                // gives Count 25 and sets HasRecipients true. "25.0" throws
                                // FormatException, and a value beyond 2147483647 throws
                                // OverflowException.
                                details.Count = Convert.ToInt32(totalCountText);
                                details.HasRecipients = true;
                            }
                            break;
                        case "ExternalMemberCount":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                externalCountText = reader.Value;
                                // ExternalMemberCount is stored in MaxRecipients, with IsLimited
                                // set true, under the same integer rules.
                                details.MaxRecipients = Convert.ToInt32(externalCountText);
                                details.IsLimited = true;
                            }
                            break;
                        case "MaxMessageSize":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                maxSizeText = reader.Value;
                                // MaxMessageSize is stored in Size, with Truncated set true; the
                                // number is kept exactly as given.
                                details.Size = Convert.ToInt32(maxSizeText);
                                details.Truncated = true;
                            }
                            break;
                        case "DeliveryRestricted":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                restrictedText = reader.Value;
                                // DeliveryRestricted lands in IsExternal, with IsInternal set true
                                // as its presence flag.
                                details.IsExternal = Convert.ToBoolean(restrictedText);
                                details.IsInternal = true;
                            }
                            break;
                        case "IsModerated":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                moderatedText = reader.Value;
                                // IsModerated fills ShowAddress and sets ShowPhone true as its
                                // presence flag.
                                details.ShowAddress = Convert.ToBoolean(moderatedText);
                                details.ShowPhone = true;
                            }
                            break;
                        case "InvalidRecipient":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                invalidText = reader.Value;
                                // InvalidRecipient fills ShowTitle and sets ShowDepartment true as
                                // its presence flag.
                                details.ShowTitle = Convert.ToBoolean(invalidText);
                                details.ShowDepartment = true;
                            }
                            break;
                        case "Scope":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                scopeText = reader.Value;
                                // Scope is parsed as an integer into Priority, with IsVerified set
                                // true as its presence flag.
                                details.Priority = Convert.ToInt32(scopeText);
                                details.IsVerified = true;
                            }
                            break;
                    }
                }
                if (HasElementName)
                {
                    AdvanceReader(reader);
                }
                if (CanReadElement(reader))
                {
                    continue;
                }
                break;
            }
        }
    }
}
