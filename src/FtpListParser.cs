/*
 * Parses listing lines one at a time into items and adds them to the list; when stats is set and
 * its ___ddFD flag is on, it counts non-directory items and sums their lengths. A
 * semicolon-containing line is held back under certain conditions, so that a following space-led
 * line can be joined to it. Dispose adds any line still held.
 */
using AlsaVia.Net;
internal class FtpListParser:___ddH5C
{
    readonly Ftp client;
    readonly ___ddC stats;
    
    readonly FtpList  list;
    readonly FtpListingType     listingType;

    string      pendingLine=null;
    FtpItem     pendingItem=null;
    /// <summary>
    /// With this constructor client and stats stay null, so no Settings are used and nothing is
    /// counted.
    /// </summary>
    public FtpListParser(FtpList list,FtpListingType listingType):base(null,FtpListingType.List,null)
    {
        this.list=list;
        this.listingType=listingType;
    }
    public FtpListParser(FtpList list,FtpListingType listingType,Ftp client,___ddC stats):base(client,listingType,null)
    {
        this.list=list;
        this.listingType=listingType;
        this.client=client;
        this.stats=stats;
    }
    void AddItem(string line,FtpItem item)
    {
        // When ___ddOTD returns false, nothing is added and the held line stays.
        if(!___ddOTD(ref line,ref item))return;
        
        if(item!=null)
        {
            list.___ddZRD(item);
            if(stats!=null && stats.___ddFD && !item.IsDirectory)
            {
                stats.___ddQB+=1;
                // Only positive lengths are summed, so a zero length still raises ___ddQB.
                if(item.Length>0)stats.___ddRB+=item.Length;
            }
        }

        pendingLine=null;
        pendingItem=null;
    }
    // At the end of a listing the held line is added too.
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if(disposing && pendingLine!=null)AddItem(pendingLine,pendingItem);
    }
    public override void ___ddTK(string line)
    {
        // Empty lines neither flush nor join a held line.
        if(line.Length==0)return;
        FtpItem     Item;
        
        if(pendingLine!=null)
        {
            if(line.Length>0 && line[0]==' ')
            {
                string combined=pendingLine+line;
                Item=FtpItem.___ddE7(combined,client==null? null: client.Settings);
                // The joined text, parsed without listingType, is kept as one item only if it
                // yields ___ddVQD.
                if(Item!=null && Item.___ddWRD==___ddPQD.___ddVQD)
                {
                    AddItem(combined,Item);
                    pendingItem=null;
                    pendingLine=null;
                    return;
                }
            }
            // Otherwise the held line is added alone before the current line is parsed.
            AddItem(pendingLine,pendingItem);
            pendingItem=null;
            pendingLine=null;
        }
        Item=FtpItem.___ddE7(line,listingType,client==null ? null:client.Settings);
        if(Item!=null)
        {
            // The semicolon must come after the first character, since IndexOf must exceed 0.
            if(listingType==default(FtpListingType) && Item.___ddWRD==default(___ddPQD) && line.IndexOf(';')>0)
            {
                pendingLine=line;
                pendingItem=Item;
                return;
            }
            AddItem(line,Item);
            pendingLine=null;
            pendingItem=null;
        }
    }
}
