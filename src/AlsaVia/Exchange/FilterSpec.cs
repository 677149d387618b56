/*
 * Pairs a FolderIdentity with an array of FilterBase2 filters, which may hold any of its
 * subclasses.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class FilterSpec
    {
        public FolderIdentity    Folder;
        public FilterBase2[] Filters;
    }
}
