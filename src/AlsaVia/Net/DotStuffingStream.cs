/*
 * Undoes SMTP dot-stuffing on lines handed over by the line-splitting base and writes them to the
 * target stream, each finished line ending in CRLF. A leading dot at the start of a line is
 * dropped. A segment holding only a dot at line start is not written but sets Terminated, and
 * lines arriving after that set TerminatorSeen. With NormalizeNewlines on, a CR inside a segment
 * also ends a line.
 */
using System.IO;
using AlsaVia.Mime;
using AlsaVia.Mime.Util;

namespace AlsaVia.Net
{
    internal class DotStuffingStream : LineSplittingStream
    {
        private readonly Stream target;
        private long bytesWritten;
        private bool terminated;
        private bool dataAfterTerminator;
        private bool normalizeNewlines;
        /// <summary>
        /// True while the next byte begins a new line; it starts true so the first line is checked
        /// for a leading dot.
        /// </summary>
        private bool atLineStart = true;

        public DotStuffingStream(Stream output)
        {
            target = output;
        }

        public bool NormalizeNewlines
        {
            get { return normalizeNewlines; }
            set { normalizeNewlines = value; }
        }

        public long BytesWritten
        {
            get { return bytesWritten; }
        }

        public bool Terminated
        {
            get { return terminated; }
        }

        public bool TerminatorSeen
        {
            get { return dataAfterTerminator; }
        }

        public override void Close()
        {
            base.Close();
            // Closing this stream also closes the target it writes to.
            target.Close();
        }

        public void ClearTerminated()
        {
            // Resets the flag so a later lone-dot line can be detected again.
            terminated = false;
        }

        protected override void ProcessLine(byte[] buffer, int offset, int count, bool lineEnd)
        {
            if (terminated)
            {
                dataAfterTerminator = true;
            }
            if (normalizeNewlines)
            {
                for (int i = 0; i < count; i++)
                {
                    if (buffer[offset + i] == '\r')
                    {
                        // Example: segment "ab\rcd" with lineEnd false writes "ab" plus CRLF
                        // through the recursive call. The loop then restarts at i = -1 on "cd",
                        // which is written without a line end.
                        ProcessLine(buffer, offset, i, true);
                        i++;
                        offset += i;
                        count -= i;
                        if (count == 0)
                        {
                            return;
                        }
                        i = -1;
                    }
                }
            }
            // 46 is the dot character; for the line "..x" one dot is stripped and ".x" plus CRLF
            // is written.
            if (atLineStart && count > 0 && buffer[offset] == 46)
            {
                if (count == 1)
                {
                    terminated = true;
                    dataAfterTerminator = false;
                    atLineStart = lineEnd;
                    return;
                }
                offset++;
                count--;
            }
            atLineStart = lineEnd;
            target.Write(buffer, offset, count);
            // Counts the bytes actually written to the target, including the CRLF added at each
            // line end, so it can differ from the input length.
            bytesWritten += count;
            if (lineEnd)
            {
                target.WriteByte((byte) '\r');
                target.WriteByte((byte) '\n');
                bytesWritten += 2L;
            }
        }
    }
}
