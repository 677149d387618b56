/*
 * Deserializes a FlushResponse by passing every element or attribute node it meets to a shared
 * ResponseMessageReader2, so the response carries only the fields that reader fills in. Create
 * reuses the instance registered for an element name, or builds and registers one. ReadContent
 * first lets ReadUntilElement decide whether to step once, then loops: it handles the current
 * node, advances when HasElementName is true, and continues only while CanReadElement reports
 * true.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    ///		属性开成员访问者类型，完成 
    ///		<see cref="FlushResponse"/>
    ///		类型的反序列化。
    /// </summary>
    internal class DelegatingElementReader : ElementReader<FlushResponse>
    {
        /// <summary>
        ///		成员访问者类型的成员变量。
        /// </summary>
        private ResponseMessageReader2 responseReader;
        /// <summary>
        ///		<see cref="DelegatingElementReader"/>
        ///		类型的构造函数。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public DelegatingElementReader(string elementName)
            : base(elementName)
        {
            // Fetched once; the same response reader serves every FlushResponse read by this
            // instance.
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }
        /// <summary>
        ///		获取 
        ///		<see cref="DelegatingElementReader"/>
        ///		类型的实例。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public static DelegatingElementReader Create(string elementName)
        {
            // The lookup by element name comes first, so repeated Create calls with one name hand
            // back the registered instance rather than a new one.
            DelegatingElementReader instance = ElementObjectRegistry.FindElement<DelegatingElementReader>(elementName);
            if (instance == null)
            {
                instance = new DelegatingElementReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        /// <summary>
        ///		从指定读取器读取并反序列化 
        ///		<see cref="FlushResponse"/>
        ///		对象。
        /// </summary>
        /// <param name="reader">
        ///		读取器。
        /// </param>
        /// <param name="response">
        ///		<see cref="FlushResponse"/>
        ///		实例。
        /// </param>
        public override void ReadContent(XmlReader reader, FlushResponse response)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            while (true)
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    _ = reader.LocalName;
                    // Nothing is matched by name here; all node handling is delegated, and text or
                    // end-tag nodes are not passed on.
                    responseReader.ReadContent(reader, response);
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
