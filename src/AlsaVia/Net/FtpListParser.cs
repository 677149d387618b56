namespace AlsaVia.Net;

using System;

/// <summary>
/// Holds back a listing line that may continue on the next line, and adds each finished entry to
/// the list and, for a single transfer, to the file count and byte total.
/// </summary>
internal class FtpListParser : FtpListingStream
{
    private readonly FtpList items;
    private readonly FtpListingType listingType;
    private string pendingLine = null;
    private FtpItem pendingItem = null;
    private readonly Ftp ftp = null;
    private readonly AlsaVia.CommandCompletion completion = null;

    public FtpListParser(FtpList list, FtpListingType type)
    : base(null, FtpListingType.List, null)
    {
        this.items = list;
        this.listingType = type;
    }

    public FtpListParser(FtpList list, FtpListingType type, Ftp ftpClient, CommandCompletion commandCompletion)
    : base(ftpClient, type, null)
    {
        this.items = list;
        this.listingType = type;
        this.ftp = ftpClient;
        this.completion = commandCompletion;
    }

    private void AddItem(string line, FtpItem? item)
    {
        // A false result from ProcessItem drops the line, and any pending line stays held.
        if (!this.ProcessItem(ref line, ref item))
            return;

        if (item is not null)
        {
            this.items.AddIfAbsent(item);

            if (this.completion is not null
            && this.completion.IsForSingleOperation
            && !item.IsDirectory)
            {
                this.completion.FilesTotal += 1;
                // Only positive lengths are added, so an unknown or zero size leaves BytesTotal
                // unchanged.
                if (item.Length > 0L)
                    this.completion.BytesTotal += item.Length;
            }
        }

        this.pendingLine = null;
        this.pendingItem = null;
    }

    /// <summary>
    /// At the end of a listing: the base passes on a final line that had no newline, then the line
    /// still held back is added.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing && this.pendingLine is not null)
            this.AddItem(this.pendingLine, this.pendingItem);
    }

    public override void AddListItem(string line)
    {
        if (line.Length is 0)
            return;

        FtpItem? fi;
        if (this.pendingLine is not null)
        {
            // A continuation must start with a space; it is kept only if the joined text parses as
            // FtpItemType2.Vms, otherwise the held line is added alone.
            if (line.Length > 0 && line[0] is ' ')
            {
                string s = this.pendingLine + line;
                fi = FtpItem.ParseWithSettings(s, this.ftp?.Settings);
                if (fi is not null && fi.ItemType is FtpItemType2.Vms)
                {
                    this.AddItem(s, fi);
                    this.pendingItem = null;
                    this.pendingLine = null;
                    return;
                }
            }

            this.AddItem(this.pendingLine, this.pendingItem);
            this.pendingItem = null;
            this.pendingLine = null;
        }

        fi = FtpItem.ParseCore(line, this.listingType, this.ftp?.Settings);
        if (fi is not null)
        {
            // A List line of type FtpItemType2.NameOnly with a ';' after its first character is held back, since
            // the next line may continue it.
            if (this.listingType is FtpListingType.List
            && fi.ItemType is FtpItemType2.NameOnly
            && line.IndexOf(';') > 0)
            {
                this.pendingLine = line;
                this.pendingItem = fi;
                return;
            }
            this.AddItem(line, fi);
            this.pendingLine = null;
            this.pendingItem = null;
        }
    }
}
