/*
 * Wraps an array of TimezoneDefinition values; BatchRequest.Batch holds one.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class BatchEntries
    {
        public TimezoneDefinition[] Entries;
    }
}
