/*
 * Deserializes a MailTipRequest. A MailTips child is read into a MailTipDetails by a
 * MailTipsReader working on a subtree, and every other element or attribute goes to a shared
 * ResponseMessageReader2 for the common response fields. Create reuses or registers an instance
 * per element name. ReadContent loops over nodes, advancing when HasElementName is true and
 * stopping when CanReadElement returns false.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    ///		属性开成员访问者类型，完成 
    ///		<see cref="MailTipRequest"/>
    ///		类型的反序列化。
    /// </summary>
    internal class MailTipsHolderReader : ElementReader<MailTipRequest>
    {
        /// <summary>
        ///		成员访问者类型的成员变量。
        /// </summary>
        private ResponseMessageReader2 responseReader;
        /// <summary>
        ///		成员访问者类型的成员变量。
        /// </summary>
        private MailTipsReader mailTipsReader;
        /// <summary>
        ///		<see cref="MailTipsHolderReader"/>
        ///		类型的构造函数。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public MailTipsHolderReader(string elementName)
            : base(elementName)
        {
            // Fetched once and reused for every non-MailTips node this instance reads.
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }
        /// <summary>
        ///		获取 
        ///		<see cref="MailTipsHolderReader"/>
        ///		类型的实例。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public static MailTipsHolderReader Create(string elementName)
        {
            MailTipsHolderReader instance = ElementObjectRegistry.FindElement<MailTipsHolderReader>(elementName);
            if (instance == null)
            {
                instance = new MailTipsHolderReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        /// <summary>
        ///		从指定读取器读取并反序列化 
        ///		<see cref="MailTipRequest"/>
        ///		对象。
        /// </summary>
        /// <param name="reader">
        ///		读取器。
        /// </param>
        /// <param name="request">
        ///		<see cref="MailTipRequest"/>
        ///		实例。
        /// </param>
        public override void ReadContent(XmlReader reader, MailTipRequest request)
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
                    if ((localName = reader.LocalName) != null && localName == "MailTips")
                    {
                        // The child reader is fetched from its registry under the name MailTips
                        // each time the element appears, and the field keeps the last one fetched.
                        this.mailTipsReader = MailTipsReader.Create("MailTips");
                        // ReadSubtree confines the child reader to this element and its
                        // descendants. It is valid only while the reader sits on an element node
                        // and throws InvalidOperationException otherwise. A second MailTips
                        // element replaces request.MailTip.
                        request.MailTip = mailTipsReader.CreateAndRead(reader.ReadSubtree());
                        // After the subtree read, SkipAttributesOfElement is called with the same
                        // element name before the loop decides whether to advance.
                        SkipAttributesOfElement(reader, "MailTips");
                    }
                    else
                    {
                        this.responseReader.ReadContent(reader, request);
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
