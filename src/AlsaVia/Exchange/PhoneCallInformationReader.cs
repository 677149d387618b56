/*
 * Deserializes a ConnectionStateResponse. The PhoneCallInformation child is read into a
 * ConnectionState by a PhoneCallInfoDetailsReader over its own subtree, and every other element or
 * attribute goes to a shared ResponseMessageReader2. Create reuses or registers one instance per
 * element name. ReadContent loops over nodes, advancing when HasElementName is true and stopping
 * once CanReadElement returns false.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    ///		属性开成员访问者类型，完成 
    ///		<see cref="ConnectionStateResponse"/>
    ///		类型的反序列化。
    /// </summary>
    internal class PhoneCallInformationReader : ElementReader<ConnectionStateResponse>
    {
        /// <summary>
        ///		成员访问者类型的成员变量。
        /// </summary>
        private ResponseMessageReader2 responseReader;
        /// <summary>
        ///		成员访问者类型的成员变量。
        /// </summary>
        private PhoneCallInfoDetailsReader detailsReader;
        /// <summary>
        ///		<see cref="PhoneCallInformationReader"/>
        ///		类型的构造函数。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public PhoneCallInformationReader(string elementName)
            : base(elementName)
        {
            // Fetched once and reused for every node other than PhoneCallInformation.
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }
        /// <summary>
        ///		获取 
        ///		<see cref="PhoneCallInformationReader"/>
        ///		类型的实例。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public static PhoneCallInformationReader Create(string elementName)
        {
            PhoneCallInformationReader instance = ElementObjectRegistry.FindElement<PhoneCallInformationReader>(elementName);
            if (instance == null)
            {
                instance = new PhoneCallInformationReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        /// <summary>
        ///		从指定读取器读取并反序列化 
        ///		<see cref="ConnectionStateResponse"/>
        ///		对象。
        /// </summary>
        /// <param name="reader">
        ///		读取器。
        /// </param>
        /// <param name="response">
        ///		<see cref="ConnectionStateResponse"/>
        ///		实例。
        /// </param>
        public override void ReadContent(XmlReader reader, ConnectionStateResponse response)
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
                    if ((localName = reader.LocalName) != null && localName == "PhoneCallInformation")
                    {
                        // The details reader is fetched under the name PhoneCallInformation at
                        // each match, and the field keeps the last one.
                        this.detailsReader = PhoneCallInfoDetailsReader.Create("PhoneCallInformation");
                        // The subtree confines the details reader to this element, where it parses
                        // the call state, the failure cause and the SIP response code and text; a
                        // repeated element replaces State.
                        response.State = detailsReader.CreateAndRead(reader.ReadSubtree());
                        // SkipAttributesOfElement runs with the same name after the subtree read,
                        // before the loop decides whether to advance.
                        SkipAttributesOfElement(reader, "PhoneCallInformation");
                    }
                    else
                    {
                        this.responseReader.ReadContent(reader, response);
                    }
                }
                // Advancing is conditional on HasElementName; when it is false, movement comes
                // only from the reads made in the branches above.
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
