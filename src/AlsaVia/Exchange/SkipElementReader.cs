/*
 * Deserializes a PingResponse by handing each element or attribute node to a shared
 * ResponseMessageReader2; no names are matched here, so the response holds only what that reader
 * fills in. Create reuses the instance registered for an element name, or builds and registers
 * one. ReadContent steps once when ReadUntilElement returns true, then loops, advancing when
 * HasElementName is true and repeating while CanReadElement returns true.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    ///		属性开成员访问者类型，完成 
    ///		<see cref="PingResponse"/>
    ///		类型的反序列化。
    /// </summary>
    internal class SkipElementReader : ElementReader<PingResponse>
    {
        /// <summary>
        ///		成员访问者类型的成员变量。
        /// </summary>
        private ResponseMessageReader2 responseReader;
        /// <summary>
        ///		<see cref="SkipElementReader"/>
        ///		类型的构造函数。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public SkipElementReader(string elementName)
            : base(elementName)
        {
            // Fetched once here and shared by every ReadContent call on this instance.
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }
        /// <summary>
        ///		获取 
        ///		<see cref="SkipElementReader"/>
        ///		类型的实例。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public static SkipElementReader Create(string elementName)
        {
            SkipElementReader instance = ElementObjectRegistry.FindElement<SkipElementReader>(elementName);
            if (instance == null)
            {
                instance = new SkipElementReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        /// <summary>
        ///		从指定读取器读取并反序列化 
        ///		<see cref="PingResponse"/>
        ///		对象。
        /// </summary>
        /// <param name="reader">
        ///		读取器。
        /// </param>
        /// <param name="response">
        ///		<see cref="PingResponse"/>
        ///		实例。
        /// </param>
        public override void ReadContent(XmlReader reader, PingResponse response)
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
                    // Only element and attribute nodes reach the response reader; text and end-tag
                    // nodes pass without effect.
                    responseReader.ReadContent(reader, response);
                }
                if (HasElementName)
                {
                    AdvanceReader(reader);
                }
                // CanReadElement alone decides whether another node is processed, so the read ends
                // when it reports false.
                if (CanReadElement(reader))
                {
                    continue;
                }
                break;
            }
        }
    }
}
