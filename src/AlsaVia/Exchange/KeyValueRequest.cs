/*
 * Extends ResponseBase with key and value strings; PairOperation holds the same pair as an
 * operation.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class KeyValueRequest : ResponseBase
    {
		public string Key;
		public string Value;
    }
}
