/*
 * Fills a ConnectionState from a phone-call information element. PhoneCallState and
 * ConnectionFailureCause text is turned into enumeration values by dedicated parsers,
 * SIPResponseText is stored as is, and SIPResponseCode is converted to an integer. Create reuses
 * or registers the instance for an element name. ReadContent loops over nodes, advancing when
 * HasElementName is true and stopping when CanReadElement returns false; unknown names are passed
 * over.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    ///		属性开成员访问者类型，完成 
    ///		<see cref="ConnectionState"/>
    ///		类型的反序列化。
    /// </summary>
    internal class PhoneCallInfoDetailsReader : ElementReader<ConnectionState>
    {
        /// <summary>
        ///		<see cref="PhoneCallInfoDetailsReader"/>
        ///		类型的构造函数。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public PhoneCallInfoDetailsReader(string elementName)
            : base(elementName)
        {
        }
        /// <summary>
        ///		获取 
        ///		<see cref="PhoneCallInfoDetailsReader"/>
        ///		类型的实例。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public static PhoneCallInfoDetailsReader Create(string elementName)
        {
            PhoneCallInfoDetailsReader instance = ElementObjectRegistry.FindElement<PhoneCallInfoDetailsReader>(elementName);
            if (instance == null)
            {
                instance = new PhoneCallInfoDetailsReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        /// <summary>
        ///		从指定读取器读取并反序列化 
        ///		<see cref="ConnectionState"/>
        ///		对象。
        /// </summary>
        /// <param name="reader">
        ///		读取器。
        /// </param>
        /// <param name="state">
        ///		<see cref="ConnectionState"/>
        ///		实例。
        /// </param>
        public override void ReadContent(XmlReader reader, ConnectionState state)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            string localName;
            string codeText;
            string messageText;
            string causeText;
            string callStateText;
            while (true)
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    localName = reader.LocalName;
                    // Only the local name is compared, and each case leaves its property unchanged
                    // when the element is self-closing.
                    if ((localName = reader.LocalName) != null)
                        switch (localName)
                        {
                            case "PhoneCallState":
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    callStateText = reader.Value;
                                    // PhoneCallStateTypeParser decides which texts are valid, so
                                    // the accepted spellings come from that parser rather than
                                    // from this reader.
                                    state.CallState = PhoneCallStateTypeParser.ParsePhoneCallStateType(callStateText);
                                }
                                break;
                            case "ConnectionFailureCause":
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    causeText = reader.Value;
                                    // The failure cause is parsed the same way by
                                    // ConnectionFailureCauseTypeParser, and it may be present or
                                    // absent independently of the call state.
                                    state.FailureCause = ConnectionFailureCauseTypeParser.ParseConnectionFailureCauseType(causeText);
                                }
                                break;
                            case "SIPResponseText":
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    messageText = reader.Value;
                                    // The SIP response text is kept verbatim, with no presence
                                    // flag.
                                    state.Message = messageText;
                                }
                                break;
                            case "SIPResponseCode":
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    codeText = reader.Value;
                                    // Convert.ToInt32 takes an optional sign and digits, so "200"
                                    // gives Code 200. Non-numeric text throws FormatException, and
                                    // values past the Int32 range throw OverflowException.
                                    state.Code = Convert.ToInt32(codeText);
                                    // IsRecoverable is set true whenever a code is read, acting as
                                    // its presence flag; it does not depend on the code's value.
                                    state.IsRecoverable = true;
                                }
                                break;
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
