/*
 * Acts as a write-only sink for a directory listing: bytes written to it are split on LF, stripped
 * of trailing CR/LF, decoded with the Ftp instance's effective encoding, logged, and handed one
 * line at a time to AddListItem. AddListItem runs each line through ProcessItem, which raises the
 * Ftp's list-item-received event, and appends the lines that are not ignored to the caller's
 * ArrayList. The inherited MemoryStream storage holds only an unfinished line carried over between
 * Write calls. Disposing processes that last unterminated line. Once a handler aborts, later
 * writes, lines and the final flush are all skipped.
 */
using System.IO;
using System.Text;

namespace AlsaVia.Net
{
    internal class FtpListingStream : MemoryStream
    {
        /// <summary>
        /// ProcessItem raises the item event only when this is non-null; the encoding is also read
        /// from it once in the constructor.
        /// </summary>
        private readonly Ftp ftp;
        private readonly Encoding encoding;
        private readonly FtpListingType listingType;
        /// <summary>
        /// List supplied by the caller; each accepted line is added to it as a string.
        /// </summary>
        private readonly System.Collections.ArrayList items;
        private bool aborted;

        public FtpListingStream(Ftp ftp, FtpListingType listingType, System.Collections.ArrayList items)
        {
            this.ftp = ftp;
            if (this.ftp != null)
            {
                this.encoding = this.ftp.GetEffectiveEncoding();
            }
            this.listingType = listingType;
            this.items = items;
        }

        public bool Aborted
        {
            get
            {
                return this.aborted;
            }
        }

        /// <summary>
        /// Returns the absolute index of the first LF within buffer[offset..offset+count), not an
        /// index relative to offset, or -1 if there is none.
        /// </summary>
        private static int IndexOfNewLine(byte[] buffer, int offset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                int num = offset + i;
                if (buffer[num] == 10)
                {
                    return num;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns false once the listing has been aborted. The event is raised for every item;
        /// a handler may abort, or may ignore the item, which nulls the
        /// line so it is not stored.
        /// </summary>
        protected bool ProcessItem(ref string line, ref FtpItem item)
        {
            bool result;
            if (this.aborted)
            {
                result = false;
            }
            else
            {
                if (this.ftp != null)
                {
                    FtpListItemReceivedEventArgs ftpListItemReceivedEventArgs = new FtpListItemReceivedEventArgs(this.listingType, line, item);
                    this.ftp.OnListItemReceived(ftpListItemReceivedEventArgs);
                    // An abort set by the handler blocks every later line, but this call still
                    // returns true, so the current line is stored unless it was also ignored.
                    this.aborted = ftpListItemReceivedEventArgs.Aborted;
                    if (ftpListItemReceivedEventArgs.Ignored)
                    {
                        line = null;
                        item = null;
                    }
                }
                result = true;
            }
            return result;
        }

        public virtual void AddListItem(string line)
        {
            // Empty lines, such as a bare CR line after trimming, never reach the event or the
            // list.
            if (line.Length != 0)
            {
                FtpItem ftpItem = null;
                if (this.ProcessItem(ref line, ref ftpItem))
                {
                    if (line != null)
                    {
                        this.items.Add(line);
                    }
                }
            }
        }

        private void ProcessLine(byte[] buffer, int offset, int count)
        {
            if (!this.aborted)
            {
                // Drops every trailing CR and LF, so both LF and CRLF endings yield the same text,
                // and a line of only CR/LF bytes becomes empty.
                while (count > 0)
                {
                    byte b = buffer[offset + count - 1];
                    if (b != 10 && b != 13)
                    {
                        break;
                    }
                    count--;
                }
                string line = this.encoding.GetString(buffer, offset, count);
                this.ftp.WriteLog(LogLevel.Info, "Info", "Item: {0}", new object[]
                {
                    line
                });
                this.AddListItem(line);
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (!this.aborted)
            {
                // Leftover bytes from an earlier write are completed first: for example, writing
                // "ab" and then "c\nd\n" stores "ab", then appends "c", processes "abc" as one
                // line and clears the storage before scanning the rest.
                if (base.Length > 0L)
                {
                    int num = FtpListingStream.IndexOfNewLine(buffer, offset, count);
                    if (num < 0)
                    {
                        // No LF in the new data, so the whole chunk extends the pending line and
                        // nothing is processed yet.
                        base.Write(buffer, offset, count);
                        return;
                    }
                    int num2 = num - offset;
                    base.Write(buffer, offset, num2);
                    count -= num2 + 1;
                    offset = num + 1;
                    this.ProcessLine(base.GetBuffer(), 0, (int)base.Length);
                    base.SetLength(0L);
                }
                // Each complete line inside the incoming buffer is processed straight from that
                // buffer without copying it into the stream.
                for (;;)
                {
                    int num = FtpListingStream.IndexOfNewLine(buffer, offset, count);
                    if (num < 0)
                    {
                        break;
                    }
                    int count2 = num - offset;
                    this.ProcessLine(buffer, offset, count2);
                    count -= count2 + 1;
                    offset = num + 1;
                }
                // Whatever follows the last LF (possibly zero bytes) becomes the pending partial
                // line for the next Write or for Dispose.
                base.Write(buffer, offset, count);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Flushing only on an explicit dispose means a final listing line without a
                // trailing LF is still delivered.
                this.FlushRemaining();
            }
            base.Dispose(disposing);
        }

        private void FlushRemaining()
        {
            if (!this.aborted && base.Length > 0L)
            {
                this.ProcessLine(base.GetBuffer(), 0, (int)base.Length);
                base.SetLength(0L);
            }
        }
    }
}
