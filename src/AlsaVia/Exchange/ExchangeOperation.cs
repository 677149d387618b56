/*
 * Abstract, empty root for many of the operation types here, such as KeyOperation and
 * PairOperation; it cannot be created directly.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal abstract class ExchangeOperation
    {
    }
}
