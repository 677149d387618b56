/*
 * Fills a UserProfile from a phone-call-id element by copying the text of its Id node into
 * DisplayName; all other names are passed over. Create reuses the instance registered for an
 * element name, or builds and registers one. ReadContent loops over nodes, advancing when
 * HasElementName is true and stopping when CanReadElement returns false.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    ///		属性开成员访问者类型，完成 
    ///		<see cref="UserProfile"/>
    ///		类型的反序列化。
    /// </summary>
    internal class PhoneCallIdValueReader : ElementReader<UserProfile>
    {
        /// <summary>
        ///		<see cref="PhoneCallIdValueReader"/>
        ///		类型的构造函数。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public PhoneCallIdValueReader(string elementName)
            : base(elementName)
        {
        }
        /// <summary>
        ///		获取 
        ///		<see cref="PhoneCallIdValueReader"/>
        ///		类型的实例。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public static PhoneCallIdValueReader Create(string elementName)
        {
            PhoneCallIdValueReader instance = ElementObjectRegistry.FindElement<PhoneCallIdValueReader>(elementName);
            if (instance == null)
            {
                instance = new PhoneCallIdValueReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        /// <summary>
        ///		从指定读取器读取并反序列化 
        ///		<see cref="UserProfile"/>
        ///		对象。
        /// </summary>
        /// <param name="reader">
        ///		读取器。
        /// </param>
        /// <param name="profile">
        ///		<see cref="UserProfile"/>
        ///		实例。
        /// </param>
        public override void ReadContent(XmlReader reader, UserProfile profile)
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
                    // Only the local name is checked, so an Id element or attribute in any
                    // namespace matches, and a later Id overwrites an earlier one.
                    if ((localName = reader.LocalName) != null && localName == "Id")
                    {
                        // ReadContentAsString returns the text at the current position with no
                        // parsing, so DisplayName receives the raw value.
                        profile.DisplayName = reader.ReadContentAsString();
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
