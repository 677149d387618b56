/*
 * Fills an OofMessage from a reply-body element. The Message child's text goes to Subject, and a
 * node named lang, read with ReadContentAsString, goes to Body. Create reuses or registers the
 * instance for an element name. ReadContent loops over nodes, advancing when HasElementName is
 * true and stopping when CanReadElement returns false; other names are passed over.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    ///		属性开成员访问者类型，完成 
    ///		<see cref="OofMessage"/>
    ///		类型的反序列化。
    /// </summary>
    internal class ReplyBodyReader : ElementReader<OofMessage>
    {
        /// <summary>
        ///		<see cref="ReplyBodyReader"/>
        ///		类型的构造函数。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public ReplyBodyReader(string elementName)
            : base(elementName)
        {
        }
        /// <summary>
        ///		获取 
        ///		<see cref="ReplyBodyReader"/>
        ///		类型的实例。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public static ReplyBodyReader Create(string elementName)
        {
            ReplyBodyReader instance = ElementObjectRegistry.FindElement<ReplyBodyReader>(elementName);
            if (instance == null)
            {
                instance = new ReplyBodyReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        /// <summary>
        ///		从指定读取器读取并反序列化 
        ///		<see cref="OofMessage"/>
        ///		对象。
        /// </summary>
        /// <param name="reader">
        ///		读取器。
        /// </param>
        /// <param name="message">
        ///		<see cref="OofMessage"/>
        ///		实例。
        /// </param>
        public override void ReadContent(XmlReader reader, OofMessage message)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            string localName;
            string messageText;
            while (true)
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    localName = reader.LocalName;
                    if ((localName = reader.LocalName) != null)
                        switch (localName)
                        {
                            case "Message":
                                // A self-closing Message leaves Subject unchanged; otherwise Read
                                // moves onto the text node and its Value is stored as is.
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    messageText = reader.Value;
                                    message.Subject = messageText;
                                }
                                break;
                            // Only the local name is compared, and the loop also handles attribute
                            // nodes, so an attribute called lang in any namespace, including the
                            // xml prefix, matches.
                            case "lang":
                                // ReadContentAsString returns the current content as text without
                                // parsing.
                                message.Body = reader.ReadContentAsString();
                                break;
                        }
                }
                // When HasElementName is false the loop does not advance here, so movement depends
                // on the reads in the switch.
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
