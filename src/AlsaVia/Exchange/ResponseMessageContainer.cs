/*
 * Holds one ResponseChoices; the many ResponseKind types and ComparedFieldsResponse inherit it.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class ResponseMessageContainer
    {
        public ResponseChoices Choices;
    }
}
