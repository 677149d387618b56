/*
 * Carries one raw SFTP listing line and its parsed item to event handlers, and re-exposes the base
 * class's item as an SftpItem.
 */
using AlsaVia.FileSystem;
using System;

namespace AlsaVia.Net
{
    [Serializable]
    public class SftpListItemReceivedEventArgs : ListRemoteItemEventArgs
    {
        public SftpListItemReceivedEventArgs(string rawLine, SftpItem item): base(rawLine, item) { }

        public new SftpItem Item => (SftpItem)base.Item;

        new internal bool Ignored => base.Ignored;

        new internal bool Aborted => base.Aborted;
    }
}
