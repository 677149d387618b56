/*
 * Deserializes a ProfileRequest. A PhoneCallId child is read into a UserProfile by a
 * PhoneCallIdValueReader over its own subtree and stored in request.Profile, while every other
 * element or attribute goes to a shared ResponseMessageReader2. Create reuses or registers one
 * instance per element name. ReadContent loops over nodes, advancing when HasElementName is true
 * and stopping when CanReadElement returns false.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    ///		属性开成员访问者类型，完成 
    ///		<see cref="ProfileRequest"/>
    ///		类型的反序列化。
    /// </summary>
    internal class PhoneCallIdHolderReader : ElementReader<ProfileRequest>
    {
        /// <summary>
        ///		成员访问者类型的成员变量。
        /// </summary>
        private ResponseMessageReader2 responseReader;
        /// <summary>
        ///		成员访问者类型的成员变量。
        /// </summary>
        private PhoneCallIdValueReader idReader;
        /// <summary>
        ///		<see cref="PhoneCallIdHolderReader"/>
        ///		类型的构造函数。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public PhoneCallIdHolderReader(string elementName)
            : base(elementName)
        {
            // Fetched once and shared by every ReadContent call on this instance.
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }
        /// <summary>
        ///		获取 
        ///		<see cref="PhoneCallIdHolderReader"/>
        ///		类型的实例。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public static PhoneCallIdHolderReader Create(string elementName)
        {
            PhoneCallIdHolderReader instance = ElementObjectRegistry.FindElement<PhoneCallIdHolderReader>(elementName);
            if (instance == null)
            {
                instance = new PhoneCallIdHolderReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        /// <summary>
        ///		从指定读取器读取并反序列化 
        ///		<see cref="ProfileRequest"/>
        ///		对象。
        /// </summary>
        /// <param name="reader">
        ///		读取器。
        /// </param>
        /// <param name="request">
        ///		<see cref="ProfileRequest"/>
        ///		实例。
        /// </param>
        public override void ReadContent(XmlReader reader, ProfileRequest request)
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
                    if ((localName = reader.LocalName) != null && localName == "PhoneCallId")
                    {
                        // The value reader is fetched under the name PhoneCallId on every match,
                        // and the field keeps the last one.
                        this.idReader = PhoneCallIdValueReader.Create("PhoneCallId");
                        // The subtree limits the value reader to this element, where it copies the
                        // Id node's text into the profile's DisplayName; a second PhoneCallId
                        // replaces Profile.
                        request.Profile = idReader.CreateAndRead(reader.ReadSubtree());
                        // SkipAttributesOfElement then runs with the same element name before the
                        // loop decides whether to advance.
                        SkipAttributesOfElement(reader, "PhoneCallId");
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
