/*
 * Adds no members to ResponseMessageContainer; it carries only the inherited Choices.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class ResponseKindXV : ResponseMessageContainer
    {
    }
}
