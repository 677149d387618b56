/*
 * Deserializes a MultiValueResponse. The PromptNames element is walked with its own subtree
 * reader, and the text of each String child is collected into response.Names, while every other
 * element or attribute goes to a shared ResponseMessageReader2. Create reuses or registers one
 * instance per element name. ReadContent loops over nodes, advancing when HasElementName is true
 * and stopping once CanReadElement returns false.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    ///		属性开成员访问者类型，完成 
    ///		<see cref="MultiValueResponse"/>
    ///		类型的反序列化。
    /// </summary>
    internal class PromptNamesReader : ElementReader<MultiValueResponse>
    {
        /// <summary>
        ///		成员访问者类型的成员变量。
        /// </summary>
        private ResponseMessageReader2 responseReader;
        /// <summary>
        ///		<see cref="PromptNamesReader"/>
        ///		类型的构造函数。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public PromptNamesReader(string elementName)
            : base(elementName)
        {
            // Fetched once and reused for every node outside PromptNames.
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }
        /// <summary>
        ///		获取 
        ///		<see cref="PromptNamesReader"/>
        ///		类型的实例。
        /// </summary>
        /// <param name="elementName">
        ///		反序列化接口名称。
        /// </param>
        public static PromptNamesReader Create(string elementName)
        {
            PromptNamesReader instance = ElementObjectRegistry.FindElement<PromptNamesReader>(elementName);
            if (instance == null)
            {
                instance = new PromptNamesReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        /// <summary>
        ///		从指定读取器读取并反序列化 
        ///		<see cref="MultiValueResponse"/>
        ///		对象。
        /// </summary>
        /// <param name="reader">
        ///		读取器。
        /// </param>
        /// <param name="response">
        ///		<see cref="MultiValueResponse"/>
        ///		实例。
        /// </param>
        public override void ReadContent(XmlReader reader, MultiValueResponse response)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            XmlReader subtreeReader;
            List<string> list;
            string name;
            string localName;
            while (true)
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    localName = reader.LocalName;
                    if ((localName = reader.LocalName) != null && localName == "PromptNames")
                    {
                        // The subtree reader covers only PromptNames and its descendants, which
                        // bounds the inner loop.
                        subtreeReader = reader.ReadSubtree();
                        // A new list is built for each PromptNames element, so a second one
                        // replaces Names rather than extending it.
                        list = new List<string>();
                        // The inner loop continues while HasMoreContent reports more nodes, moving
                        // the subtree reader with AdvanceReader at the end of each pass.
                        while (HasMoreContent(subtreeReader))
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                localName = subtreeReader.LocalName;
                                if ((localName = subtreeReader.LocalName) != null && localName == "String")
                                {
                                    // Read steps from the String start tag onto its text, so three
                                    // String children holding "a", "b" and "c" give Names of
                                    // length 3 in document order.
                                    subtreeReader.Read();
                                    name = subtreeReader.Value;
                                    list.Add(name);
                                }
                            }
                            AdvanceReader(subtreeReader);
                        }
                        // An empty PromptNames yields a zero-length array rather than null.
                        response.Names = list.ToArray();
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
