/*
 * Fills SyncOptions from a paging element. Mailbox children are parsed into MailboxAddress entries
 * and appended to options.Items, and five numeric or boolean children each set one option plus a
 * companion flag set to true. Create reuses or registers the instance for an element name.
 * ReadContent seeds a working list from any existing Items, loops over nodes until CanReadElement
 * returns false, and writes the list back as a new array at the end.
 */
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    ///		属性开成员访问者类型，完成 
    ///		<see cref="SyncOptions"/>
    ///		类型的反序列化。
    /// </summary>
    internal class PagingInfoReader2 : ElementReader<SyncOptions>
    {
        /// <summary>
        ///		成员访问者类型的成员变量。
        /// </summary>
        private EmailAddressParser addressParser;
        /// <summary>
        ///		<see cref="PagingInfoReader2"/>
        ///		类型的构造函数。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public PagingInfoReader2(string elementName)
            : base(elementName)
        {
        }
        /// <summary>
        ///		获取 
        ///		<see cref="PagingInfoReader2"/>
        ///		类型的实例。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public static PagingInfoReader2 Create(string elementName)
        {
            PagingInfoReader2 instance = ElementObjectRegistry.FindElement<PagingInfoReader2>(elementName);
            if (instance == null)
            {
                instance = new PagingInfoReader2(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        /// <summary>
        ///		从指定读取器读取并反序列化 
        ///		<see cref="SyncOptions"/>
        ///		对象。
        /// </summary>
        /// <param name="reader">
        ///		读取器。
        /// </param>
        /// <param name="options">
        ///		<see cref="SyncOptions"/>
        ///		实例。
        /// </param>
        public override void ReadContent(XmlReader reader, SyncOptions options)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            List<MailboxAddress> list;
            // Copying the existing Items keeps addresses from earlier reads. For example, two
            // entries already present plus three Mailbox elements give an Items array of five,
            // with the old ones first.
            if (options.Items == null)
            {
                list = new List<MailboxAddress>();
            }
            else
            {
                list = new List<MailboxAddress>(options.Items);
            }
            while (true)
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string localName;
                    if ((localName = reader.LocalName) != null)
                        switch (localName)
                        {
                            case "Mailbox":
                                // Each Mailbox is read on its own subtree by the address parser
                                // fetched under the name Mailbox.
                                this.addressParser = EmailAddressParser.GetOrCreate("Mailbox");
                                list.Add(this.addressParser.CreateAndRead(reader.ReadSubtree()));
                                SkipAttributesOfElement(reader, "Mailbox");
                                break;
                            case "IndexedPagingOffset":
                                // ReadContentAsInt applies XML Schema integer rules, so
                                // surrounding white space is allowed, but "1.5" or an out-of-range
                                // value throws. Ascending is set true as the presence flag.
                                options.Limit = reader.ReadContentAsInt();
                                options.Ascending = true;
                                break;
                            case "NumeratorOffset":
                                // NumeratorOffset goes to Skip, with Distinct set true as its
                                // presence flag.
                                options.Skip = reader.ReadContentAsInt();
                                options.Distinct = true;
                                break;
                            case "AbsoluteDenominator":
                                // AbsoluteDenominator goes to Timeout, with Verbose set true as
                                // its presence flag.
                                options.Timeout = reader.ReadContentAsInt();
                                options.Verbose = true;
                                break;
                            case "IncludesLastItemInRange":
                                // ReadContentAsBoolean accepts "true", "false", "1" and "0",
                                // unlike the Convert.ToBoolean used by the other readers; Cached
                                // is set true as the presence flag.
                                options.Strict = reader.ReadContentAsBoolean();
                                options.Cached = true;
                                break;
                            case "TotalItemsInView":
                                // TotalItemsInView goes to Retries, with Debug set true as its
                                // presence flag.
                                options.Retries = reader.ReadContentAsInt();
                                options.Debug = true;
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
            // Items is replaced even when no Mailbox was read, so a null Items comes back as an
            // empty array.
            options.Items = list.ToArray();
        }
    }
}
