/*
 * Deserializes a CloseResponse by handing each element or attribute node it meets to a shared
 * ResponseMessageReader2; this reader matches no names of its own. Create reuses the instance
 * registered for an element name, or builds and registers a new one. ReadContent steps once when
 * ReadUntilElement returns true, then loops: it delegates the current node, advances when
 * HasElementName is true, and repeats while CanReadElement returns true.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    ///		属性开成员访问者类型，完成 
    ///		<see cref="CloseResponse"/>
    ///		类型的反序列化。
    /// </summary>
    internal class PassThroughElementReader2 : ElementReader<CloseResponse>
    {
        /// <summary>
        ///		成员访问者类型的成员变量。
        /// </summary>
        private ResponseMessageReader2 responseReader;
        /// <summary>
        ///		<see cref="PassThroughElementReader2"/>
        ///		类型的构造函数。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public PassThroughElementReader2(string elementName)
            : base(elementName)
        {
            // Fetched once in the constructor; every CloseResponse read through this instance
            // shares it.
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }
        /// <summary>
        ///		获取 
        ///		<see cref="PassThroughElementReader2"/>
        ///		类型的实例。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public static PassThroughElementReader2 Create(string elementName)
        {
            // The lookup comes first, so only a name with no registered reader leads to
            // construction and registration.
            PassThroughElementReader2 instance = ElementObjectRegistry.FindElement<PassThroughElementReader2>(elementName);
            if (instance == null)
            {
                instance = new PassThroughElementReader2(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        /// <summary>
        ///		从指定读取器读取并反序列化 
        ///		<see cref="CloseResponse"/>
        ///		对象。
        /// </summary>
        /// <param name="reader">
        ///		读取器。
        /// </param>
        /// <param name="response">
        ///		<see cref="CloseResponse"/>
        ///		实例。
        /// </param>
        public override void ReadContent(XmlReader reader, CloseResponse response)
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
                    // Text, white space and end-tag nodes are not delegated; only element and
                    // attribute nodes reach the response reader.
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
