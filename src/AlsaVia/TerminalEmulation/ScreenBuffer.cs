/*
 * Keeps two text caches over a terminal buffer, read under the buffer's SyncRoot lock: pending
 * holds characters written since the last line feed, and screenLine holds the row at TopMargin.
 * WriteCharacter appends to pending before passing the character to the base proxy. The overridden
 * hooks clear pending on a line feed, reload screenLine on a caret change and patch it when a
 * character is written. ReadScreenText serves the cached row from memory and all other rows from
 * the buffer; the constructor fills the row cache and empties pending before any write.
 */
using System.Text;
using System.Threading;

namespace AlsaVia.TerminalEmulation
{
    internal class ScreenBuffer : SynchronizedTerminalProxy, IScreenBuffer
    {

        #region Fields

        private bool writing;
        private int cursorColumn;
        private int cursorRow;
        private StringBuilder pending;
        private StringBuilder screenLine;
        private readonly ITerminalBuffer buffer;
        private readonly object syncRoot;

        #endregion

        #region Constructors

        // constructors

        public ScreenBuffer(ITerminalBuffer terminalBuffer)
            : base(terminalBuffer)
        {
            this.pending = new StringBuilder();
            this.screenLine = new StringBuilder();
            this.buffer = terminalBuffer;
            this.syncRoot = this.buffer.SyncRoot;
            this.OnCaretChanged();
            this.ResetPending();
        }

        #endregion

        #region Properties

        // properties

        public string ScreenText
        {
            get { lock (this.syncRoot) { return this.screenLine.ToString(); } }
        }

        public string PendingText
        {
            get { lock (this.syncRoot) { return this.pending.ToString(); } }
        }

        public bool AutoWrapEnabled
        {
            get { return writing; }
        }

        #endregion

        #region Public methods

        // public methods

        private void CaptureCursor()
        {
            // Called from OnBeforeChange, so it records the buffer's LeftMargin and TopMargin as
            // they stand before a change is applied.
            this.cursorColumn = this.buffer.LeftMargin;
            this.cursorRow = this.buffer.TopMargin;
        }

        public override void WriteCharacter(char character)
        {
            var flag = false;
            try
            {
                // Entering with ref flag lets the finally block release the lock only if it was
                // actually taken.
                Monitor.Enter(this.syncRoot, ref flag);
                // This flag is true only while a character is being passed to the base class.
                // Char and Step16 read it as AutoWrapEnabled.
                this.writing = true;
                this.pending.Append(character);
                base.WriteCharacter(character);
                this.writing = false;
            }
            finally
            {
                if (flag)
                {
                    Monitor.Exit(this.syncRoot);
                }
            }
        }

        public void ResetPending()
        {
            this.OnLineFeed();
        }

        #endregion

        #region Protected methods

        // protected methods

        protected override void OnBeforeChange()
        {
            this.CaptureCursor();
        }

        protected override void OnLineFeed()
        {
            // Clearing on each line feed keeps PendingText limited to what came after the last
            // one; ResetPending relies on this.
            this.pending.Length = 0;
        }

        protected override void OnCaretChanged()
        {
            this.screenLine.Length = 0;
            // Rebuilds the cache for the row at TopMargin from column 0, passing BottomMargin as
            // the length.
            this.buffer.ExtractText(this.TopMargin, 0, this.BottomMargin, this.screenLine);
        }

        protected override void OnCharWritten(char character)
        {
            // Patches the cached row in place so it follows writes between caret changes; the
            // cache must be longer than RightMargin or the StringBuilder indexer throws.
            this.screenLine[this.RightMargin] = character;
        }

        #endregion

        #region Internal methods

        // internal methods

        public string ReadScreenText(int row, int column, int length)
        {
            try
            {
                Monitor.Enter(this.syncRoot);
                // The row at TopMargin comes from the cache, so it includes characters patched by
                // OnCharWritten; other rows are read straight from the buffer.
                if (row == this.TopMargin)
                {
                    return this.screenLine.ToString(column, length);
                }
                var scriptable = new StringBuilder();
                this.buffer.ExtractText(row, column, length, scriptable);
                return scriptable.ToString();
            }
            finally
            {
                Monitor.Exit(this.syncRoot);
            }
        }

        #endregion

        public void BeginUpdate()
        {
            this.buffer.InsertCharacters();
        }

        public void EndUpdate()
        {
            this.buffer.DeleteCharacters();
        }
    }

}
