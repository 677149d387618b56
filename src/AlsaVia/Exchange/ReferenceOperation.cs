/*
 * ExchangeOperation with a FolderInfo reference and a key string, matching ReferenceLookup.
 */
namespace AlsaVia.Exchange
{
    internal class ReferenceOperation : ExchangeOperation
    {
        public FolderInfo Reference;
		public string      Key;
    }
}
