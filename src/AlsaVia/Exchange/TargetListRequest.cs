/*
 * Extends ResponseBase with an array of FolderPermissionBase targets, like BulkOptions.Targets.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class TargetListRequest : ResponseBase
    {
        public FolderPermissionBase[] Targets;
    }
}
