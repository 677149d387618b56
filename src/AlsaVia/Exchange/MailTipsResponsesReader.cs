/*
 * Deserializes a MailTipsResponse. The ResponseMessages element is walked through its own subtree
 * reader, and each MailTipsResponseMessageType child becomes a MailTipRequest, read by a
 * MailTipsHolderReader and collected into response.MailTips. Every other element or attribute goes
 * to a shared ResponseMessageReader2. The chain continues downward, since the holder reader hands
 * MailTips on to a MailTipsReader. Create reuses or registers one instance per element name, and
 * ReadContent loops until CanReadElement returns false.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    ///		属性开成员访问者类型，完成 
    ///		<see cref="MailTipsResponse"/>
    ///		类型的反序列化。
    /// </summary>
    internal class MailTipsResponsesReader : ElementReader<MailTipsResponse>
    {
        /// <summary>
        ///		成员访问者类型的成员变量。
        /// </summary>
        private ResponseMessageReader2 responseReader;
        /// <summary>
        ///		成员访问者类型的成员变量。
        /// </summary>
        private MailTipsHolderReader holderReader;
        /// <summary>
        ///		<see cref="MailTipsResponsesReader"/>
        ///		类型的构造函数。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public MailTipsResponsesReader(string elementName)
            : base(elementName)
        {
            // Fetched once and reused for every node outside ResponseMessages.
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }
        /// <summary>
        ///		获取 
        ///		<see cref="MailTipsResponsesReader"/>
        ///		类型的实例。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public static MailTipsResponsesReader Create(string elementName)
        {
            MailTipsResponsesReader instance = ElementObjectRegistry.FindElement<MailTipsResponsesReader>(elementName);
            if (instance == null)
            {
                instance = new MailTipsResponsesReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        /// <summary>
        ///		从指定读取器读取并反序列化 
        ///		<see cref="MailTipsResponse"/>
        ///		对象。
        /// </summary>
        /// <param name="reader">
        ///		读取器。
        /// </param>
        /// <param name="response">
        ///		<see cref="MailTipsResponse"/>
        ///		实例。
        /// </param>
        public override void ReadContent(XmlReader reader, MailTipsResponse response)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            XmlReader subtreeReader;
            List<MailTipRequest> list;
            string localName;
            while (true)
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    localName = reader.LocalName;
                    if ((localName = reader.LocalName) != null && localName == "ResponseMessages")
                    {
                        // The subtree reader sees only ResponseMessages and its descendants, so
                        // the inner loop cannot run past that element's end.
                        subtreeReader = reader.ReadSubtree();
                        // A new list is built for each ResponseMessages element, so a second such
                        // element replaces MailTips instead of adding to it.
                        list = new List<MailTipRequest>();
                        // The inner loop runs while HasMoreContent reports more nodes and moves
                        // the subtree reader with AdvanceReader on each pass; children with other
                        // names are passed over.
                        while (HasMoreContent(subtreeReader))
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                localName = subtreeReader.LocalName;
                                if ((localName = subtreeReader.LocalName) != null && localName == "MailTipsResponseMessageType")
                                {
                                    this.holderReader = MailTipsHolderReader.Create("MailTipsResponseMessageType");
                                    // Each matching child is read on its own nested subtree, and
                                    // the results are added in document order.
                                    list.Add(holderReader.CreateAndRead(subtreeReader.ReadSubtree()));
                                    SkipAttributesOfElement(reader, "MailTipsResponseMessageType");
                                }
                            }
                            AdvanceReader(subtreeReader);
                        }
                        // An empty ResponseMessages gives a zero-length array, not null; MailTips
                        // keeps its old value only when no ResponseMessages element appears.
                        response.MailTips = list.ToArray();
                    }
                    else
                    {
                        this.responseReader.ReadContent(reader, response);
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
