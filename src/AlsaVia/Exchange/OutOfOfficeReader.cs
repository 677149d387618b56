/*
 * Fills OofSettings from an out-of-office element by delegating its two complex children.
 * ReplyBody goes to a ReplyBodyReader, which produces an OofMessage, and Duration goes to a
 * DurationReader, which produces a TimeWindow. Each child reader works on a subtree, so it cannot
 * read past its own element. Create reuses or registers the instance for an element name, and
 * ReadContent loops over nodes until CanReadElement returns false, passing over unknown names.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    ///		属性开成员访问者类型，完成 
    ///		<see cref="OofSettings"/>
    ///		类型的反序列化。
    /// </summary>
    internal class OutOfOfficeReader : ElementReader<OofSettings>
    {
        /// <summary>
        ///		成员访问者类型的成员变量。
        /// </summary>
        private ReplyBodyReader replyBodyReader;
        /// <summary>
        ///		成员访问者类型的成员变量。
        /// </summary>
        private DurationReader durationReader;
        /// <summary>
        ///		<see cref="OutOfOfficeReader"/>
        ///		类型的构造函数。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public OutOfOfficeReader(string elementName)
            : base(elementName)
        {
        }
        /// <summary>
        ///		获取 
        ///		<see cref="OutOfOfficeReader"/>
        ///		类型的实例。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public static OutOfOfficeReader Create(string elementName)
        {
            OutOfOfficeReader instance = ElementObjectRegistry.FindElement<OutOfOfficeReader>(elementName);
            if (instance == null)
            {
                instance = new OutOfOfficeReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        /// <summary>
        ///		从指定读取器读取并反序列化 
        ///		<see cref="OofSettings"/>
        ///		对象。
        /// </summary>
        /// <param name="reader">
        ///		读取器。
        /// </param>
        /// <param name="settings">
        ///		<see cref="OofSettings"/>
        ///		实例。
        /// </param>
        public override void ReadContent(XmlReader reader, OofSettings settings)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            string localName;
            while (true)
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    localName = reader.LocalName;
                    if ((localName = reader.LocalName) != null)
                        switch (localName)
                        {
                            // Only one ReplyBody is kept: a later ReplyBody element replaces
                            // InternalMessage, and the field keeps the last ReplyBodyReader
                            // fetched.
                            case "ReplyBody":
                                this.replyBodyReader = ReplyBodyReader.Create("ReplyBody");
                                settings.InternalMessage = replyBodyReader.CreateAndRead(reader.ReadSubtree());
                                SkipAttributesOfElement(reader, "ReplyBody");
                                break;
                            case "Duration":
                                // Duration is read into a TimeWindow by DurationReader, which
                                // converts the StartTime and EndTime text with Convert.ToDateTime;
                                // a later Duration replaces Window.
                                this.durationReader = DurationReader.Create("Duration");
                                settings.Window = durationReader.CreateAndRead(reader.ReadSubtree());
                                SkipAttributesOfElement(reader, "Duration");
                                break;
                        }
                }
                // The reader advances only when HasElementName is true; when it is false, movement
                // comes only from the subtree reads in the switch above.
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
