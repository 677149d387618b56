/*
 * FilterBase2 variant adding a FolderPermissionBase value beside the inherited Item path.
 */
namespace AlsaVia.Exchange
{
    internal class ContainsFilter2 : FilterBase2
    {
        public FolderPermissionBase Value;
    }
}
