/*
 * Reads a token element into a TokenRequest. Id text goes to Value, Scope text goes to Scope, and
 * TokenType text is parsed through ClientAccessTokenTypeParser. A single loop inspects each
 * element or attribute node by local name, reads the text that follows a known name, and advances
 * until CanReadElement stops it. Unknown names leave the request untouched.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Створення об'єкта типу <see cref="ClientAccessTokenReader"/>
    /// </summary>
    internal class ClientAccessTokenReader : ElementReader<TokenRequest>
    {
        #region Методи, Функції

        /// <summary>
        /// The registry lookup comes first, and only a null result leads to construction and
        /// registration. Repeated calls with the same name can therefore hand out one shared
        /// reader.
        /// </summary>
        public static ClientAccessTokenReader GetOrCreate(string name)
        {
            ClientAccessTokenReader @class = ElementObjectRegistry.FindElement<ClientAccessTokenReader>(name);
            if (@class == null)
            {
                @class = new ClientAccessTokenReader(name);
                ElementObjectRegistry.RegisterElement(@class);
            }

            return @class;
        }

        public ClientAccessTokenReader(string name)
            : base(name)
        {
        }

        public override void ReadContent(
            XmlReader reader,
            TokenRequest tokenRequest)
        {
            // The extra advance before the loop happens only when ReadUntilElement reports true.
            if (ReadUntilElement(
                reader))
            {
                AdvanceReader(
                    reader);
            }

            // Because this is a do-while, the node the reader stands on is handled once even if
            // CanReadElement would already return false.
            do
            {
                if (reader.NodeType == XmlNodeType.Element
                    || reader.NodeType == XmlNodeType.Attribute)
                {
                    string value;
                    switch (reader.LocalName)
                    {
                        case "Id":
                            // Nothing can be read from a self-closing <Id/>, so Value keeps
                            // whatever it held before.
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            // Read steps from the start tag to its first child. For <Id>abc</Id>
                            // that child is the text node, so Value is "abc". For <Id></Id> the
                            // child is the end tag, so the property is set to the empty string.
                            reader.Read();
                            value = reader.Value;
                            tokenRequest.Value = value;
                            break;
                        case "TokenType":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            reader.Read();
                            value = reader.Value;
                            tokenRequest.TokenType = ClientAccessTokenTypeParser.ParseClientAccessTokenType(
                                value);
                            break;
                        case "Scope":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            // Only the first child node's text is taken. If the content is split
                            // across several text or CDATA nodes, only the first part is stored.
                            reader.Read();
                            value = reader.Value;
                            tokenRequest.Scope = value;
                            break;
                    }
                }

                // AdvanceReader runs only while the HasElementName property is true. Otherwise
                // CanReadElement sees the node exactly as the case left it.
                if (HasElementName)
                {
                    AdvanceReader(
                        reader);
                }
            }
            while (CanReadElement(
                reader));
        }

        #endregion
    }
}
