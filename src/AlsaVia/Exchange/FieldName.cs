/*
 * Wraps a single name string; ComparedFieldsResponse holds two arrays of these.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class FieldName
    {
		public string Name;
    }
}
