/*
 * Deserializes a TimeStampResponse. PasswordExpirationDate text is converted to a DateTime and
 * stored in response.Timestamp, and every other element or attribute goes to a shared
 * ResponseMessageReader2 for the common response fields. Create reuses or registers one instance
 * per element name. ReadContent loops over nodes, advancing when HasElementName is true and
 * stopping when CanReadElement returns false.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    ///		属性开成员访问者类型，完成 
    ///		<see cref="TimeStampResponse"/>
    ///		类型的反序列化。
    /// </summary>
    internal class PasswordExpirationReader : ElementReader<TimeStampResponse>
    {
        /// <summary>
        ///		成员访问者类型的成员变量。
        /// </summary>
        private ResponseMessageReader2 responseReader;
        /// <summary>
        ///		<see cref="PasswordExpirationReader"/>
        ///		类型的构造函数。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public PasswordExpirationReader(string elementName)
            : base(elementName)
        {
            // Fetched once and reused for every node other than PasswordExpirationDate.
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }
        /// <summary>
        ///		获取 
        ///		<see cref="PasswordExpirationReader"/>
        ///		类型的实例。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public static PasswordExpirationReader Create(string elementName)
        {
            PasswordExpirationReader instance = ElementObjectRegistry.FindElement<PasswordExpirationReader>(elementName);
            if (instance == null)
            {
                instance = new PasswordExpirationReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        /// <summary>
        ///		从指定读取器读取并反序列化 
        ///		<see cref="TimeStampResponse"/>
        ///		对象。
        /// </summary>
        /// <param name="reader">
        ///		读取器。
        /// </param>
        /// <param name="response">
        ///		<see cref="TimeStampResponse"/>
        ///		实例。
        /// </param>
        public override void ReadContent(XmlReader reader, TimeStampResponse response)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            string localName;
            string dateText;
            while (true)
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    localName = reader.LocalName;
                    // Only the local name is compared, so the element matches in any namespace,
                    // and a repeated one overwrites Timestamp.
                    if ((localName = reader.LocalName) != null && localName == "PasswordExpirationDate")
                    {
                        // A self-closing PasswordExpirationDate leaves Timestamp unchanged.
                        // Otherwise Read moves onto the text node and Convert.ToDateTime parses it
                        // under the current thread culture, throwing FormatException on text it
                        // cannot read.
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            dateText = reader.Value;
                            response.Timestamp = Convert.ToDateTime(dateText);
                        }
                    }
                    else
                    {
                        // Every non-matching name is passed on, including names
                        // ResponseMessageReader2 may not handle; this reader does no filtering of
                        // its own.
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
