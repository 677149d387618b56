/*
 * Extends ResponseBase with one BatchEntries wrapper, so the entries sit one level down at
 * Batch.Entries.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class BatchRequest : ResponseBase
    {
        public BatchEntries Batch;
    }
}
