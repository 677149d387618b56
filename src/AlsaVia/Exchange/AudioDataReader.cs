/*
 * Deserializes a BinaryPayloadResponse from XML. The AudioData element's text is decoded from
 * Base64 into response.Data, and every other element or attribute goes to a shared
 * ResponseMessageReader2, which fills in the common response fields. Instances come from Create,
 * which reuses the one registered for an element name. ReadContent walks sibling nodes in a loop:
 * it advances the reader itself only when HasElementName is true and stops once CanReadElement
 * reports false.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    ///		属性开成员访问者类型，完成 
    ///		<see cref="BinaryPayloadResponse"/>
    ///		类型的反序列化。
    /// </summary>
    internal class AudioDataReader : ElementReader<BinaryPayloadResponse>
    {
        /// <summary>
        ///		成员访问者类型的成员变量。
        /// </summary>
        private ResponseMessageReader2 responseReader;
        /// <summary>
        ///		<see cref="AudioDataReader"/>
        ///		类型的构造函数。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public AudioDataReader(string elementName)
            : base(elementName)
        {
            // The shared response reader is fetched once here and used by every ReadContent call
            // on this instance.
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }
        /// <summary>
        ///		获取 
        ///		<see cref="AudioDataReader"/>
        ///		类型的实例。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public static AudioDataReader Create(string elementName)
        {
            // A reader already registered under this name is reused; otherwise a new one is built
            // and registered so that later lookups find it.
            AudioDataReader instance = ElementObjectRegistry.FindElement<AudioDataReader>(elementName);
            if (instance == null)
            {
                instance = new AudioDataReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        /// <summary>
        ///		从指定读取器读取并反序列化 
        ///		<see cref="BinaryPayloadResponse"/>
        ///		对象。
        /// </summary>
        /// <param name="reader">
        ///		读取器。
        /// </param>
        /// <param name="response">
        ///		<see cref="BinaryPayloadResponse"/>
        ///		实例。
        /// </param>
        public override void ReadContent(XmlReader reader, BinaryPayloadResponse response)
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
                    string audioText;
                    if ((localName = reader.LocalName) != null && localName == "AudioData")
                    {
                        // A self-closing AudioData leaves Data untouched. Otherwise Read moves
                        // onto the inner text node. Convert.FromBase64String throws
                        // FormatException on text that is not valid Base64, and "AQID" would yield
                        // the three bytes 1, 2, 3.
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            audioText = reader.Value;
                            response.Data = Convert.FromBase64String(audioText);
                        }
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
