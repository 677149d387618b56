/*
 * ExchangeOperation with a FolderInfo reference and a key; ReferenceOperation has the same fields.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class ReferenceLookup : ExchangeOperation
    {
        public FolderInfo Reference;
		public string      Key;
    }
}
