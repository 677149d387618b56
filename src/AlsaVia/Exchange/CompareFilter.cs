/*
 * FilterBase2 variant adding a FolderPermissionBase value beside the inherited Item path;
 * ContainsFilter2 has the same shape.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class CompareFilter : FilterBase2
    {
        public FolderPermissionBase Value;
    }
}
