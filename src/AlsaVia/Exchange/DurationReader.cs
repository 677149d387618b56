/*
 * Fills a TimeWindow from XML by reading the StartTime and EndTime child elements as date-time
 * text; any other element name is passed over without effect. Create reuses the instance
 * registered for an element name, or builds and registers one. ReadContent steps past the opening
 * node when ReadUntilElement says so, then loops over nodes, advancing when HasElementName is true
 * and stopping when CanReadElement returns false.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    ///		属性开成员访问者类型，完成 
    ///		<see cref="TimeWindow"/>
    ///		类型的反序列化。
    /// </summary>
    internal class DurationReader : ElementReader<TimeWindow>
    {
        /// <summary>
        ///		<see cref="DurationReader"/>
        ///		类型的构造函数。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public DurationReader(string elementName)
            : base(elementName)
        {
        }
        /// <summary>
        ///		获取 
        ///		<see cref="DurationReader"/>
        ///		类型的实例。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public static DurationReader Create(string elementName)
        {
            DurationReader instance = ElementObjectRegistry.FindElement<DurationReader>(elementName);
            if (instance == null)
            {
                instance = new DurationReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        /// <summary>
        ///		从指定读取器读取并反序列化 
        ///		<see cref="TimeWindow"/>
        ///		对象。
        /// </summary>
        /// <param name="reader">
        ///		读取器。
        /// </param>
        /// <param name="window">
        ///		<see cref="TimeWindow"/>
        ///		实例。
        /// </param>
        public override void ReadContent(XmlReader reader, TimeWindow window)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            string localName;
            string startText;
            string endText;
            while (true)
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    localName = reader.LocalName;
                    // Only the local name is compared, so a StartTime or EndTime in any namespace
                    // matches, and a repeated element overwrites the earlier value.
                    if ((localName = reader.LocalName) != null)
                        switch (localName)
                        {
                            // A self-closing StartTime leaves the property unchanged. Otherwise
                            // Read moves onto the text node and Convert.ToDateTime parses its
                            // value under the current thread culture. Text it cannot parse throws
                            // FormatException, which ends the whole read.
                            case "StartTime":
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    startText = reader.Value;
                                    window.StartTime = Convert.ToDateTime(startText);
                                }
                                break;
                            // EndTime follows the same rule. The two cases are independent, so
                            // either may be absent, and nothing here compares EndTime with
                            // StartTime.
                            case "EndTime":
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    endText = reader.Value;
                                    window.EndTime = Convert.ToDateTime(endText);
                                }
                                break;
                        }
                }
                // The reader advances only when HasElementName is true; otherwise the loop relies
                // on the reads above having moved it.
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
