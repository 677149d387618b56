/*
 * Feeds characters from an incoming channel into a screen buffer and mirrors them to an optional
 * text writer, a recorder and a script context. Run sets the script context, wraps ProcessInput in
 * BeginUpdate/EndUpdate, and afterwards hands the collected output to the recorder and the
 * callback before clearing the buffers. ProcessInput reads a batch of characters and passes each
 * one to the display sink. The nested screen subclass copies every written character into the
 * output buffer and lets the script context set the break flag that ends the batch. Text for the
 * writer is queued while the sink is read-only and drained between characters.
 */
namespace AlsaVia.TerminalEmulation {
    using System;
    using System.Drawing;
    using System.IO;
    using System.Text;

    class TerminalController {
        private readonly IIncomingChannel channel;
        // Terminal data input pipe.
        private readonly ICharacterSink sink;
        // Terminal.
        private readonly ScreenBuffer terminal;
        private readonly IRecordWriter recorder;
        /// <summary>
        /// Non-null only during Run; the nested screen reads it to report characters and evaluate
        /// events, and skips both when it is null.
        /// </summary>
        private ScriptRunContext context;
        // Used terminal request break.
        private bool breakRequested;
        /// <summary>
        /// Collects the characters of one batch so they reach the text writer in a single Write
        /// call.
        /// </summary>
        private readonly StringBuilder echoBuffer;
        // Input data.
        private readonly StringBuilder inputBuffer;
        // Output data.
        private readonly StringBuilder outputBuffer;
        /// <summary>
        /// Tick of the last delay report; null until ReportDelay first runs after SetOutput.
        /// </summary>
        private int? lastTick;
        /// <summary>
        /// Holds text passed to Write while the sink is read-only, in arrival order, until
        /// FlushQueue can emit it.
        /// </summary>
        private readonly System.Collections.Generic.Queue<string> pendingWrites;

        public TerminalController(IOutgoingStream outgoingStream, IIncomingChannel incomingChannel, ITerminalBuffer terminalBuffer, IRecordWriter recordWriter) {
            // The screen is built before the sink because the sink wraps it; the screen keeps a
            // back reference to this controller for its overrides.
            this.terminal = new EventedTerminalCore(this, terminalBuffer);
            this.channel = incomingChannel;
            this.recorder = recordWriter;
            this.sink = new TerminalDisplay(this.terminal, outgoingStream);
            this.echoBuffer = new StringBuilder();
            this.outputBuffer = new StringBuilder();
            this.inputBuffer = new StringBuilder();
            this.pendingWrites = new System.Collections.Generic.Queue<string>();
        }

        public ICharacterSink Sink {
            get {
                return this.sink;
            }
        }

        // Get terminal instance.
        public ScreenBuffer Terminal {
            get {
                return this.terminal;
            }
        }

        internal void SetOptions(TerminalOptions options) {
            this.sink.ActiveOptions = options;
        }

        public int? PendingTimeout {
            get {
                return this.channel.ReadTimeout;
            }
        }

        public void Pump() {
            this.channel.Open();
        }

        public bool IsReady {
            get {
                return this.channel.IsClosed;
            }
        }

        public int ReadWithTimeout(int timeout) {
            if (timeout > 0) {
                // A positive value is scaled by 1000, so 3 becomes 3000; zero or a negative value
                // becomes 1.
                timeout *= 1000;
            }
            else {
                timeout = 1;
            }
            return this.channel.PeekValue(timeout);
        }

        // Read input stream and write in terminal render.
        private void ProcessInput() {
            // On a fresh connection the code-page sequence for the channel's encoding is written
            // before any echoed text.
            if (this.channel.TryConnect())
                this.Write(VendorSequences.BuildCodePageSequence(this.channel.TextEncoding));

            char character;
            int available;
            if (!this.channel.TryReadCharacter(out character, out available))
                return;

            // The timestamp is taken once per batch, so delay markers fall between batches, not
            // between characters.
            int tickCount = Environment.TickCount;
            this.ReportDelay(tickCount);

            // More than 16 waiting characters scrolls the screen up, and more than 1024 clears
            // history instead of forwarding an update; 2000 waiting triggers both ScrollUp and
            // ClearHistory.
            if (available > 16)
                this.terminal.ScrollUp();

            if (available > 1024)
                this.terminal.ClearHistory();
            else
                this.terminal.ForwardUpdate();

            this.echoBuffer.Length = 0;
            // The countdown starts from the first read's count and later reads do not refresh it;
            // because the check follows the decrement, at most available+1 characters are handled,
            // so available 2 processes three.
            int remaining = available;
            while (true) {
                if (this.textWriter != null)
                    this.echoBuffer.Append(character);

                if (this.recorder.IsRecording)
                    this.inputBuffer.Append(character);

                this.sink.AppendCharacter(character);
                this.terminal.FlushRefresh();
                this.FlushQueue();
                // breakRequested is set by the screen's OnAfterChange during the calls above; on a
                // break, pending screen work is reset and reading stops.
                if (this.breakRequested) {
                    this.terminal.ResetPending();
                    break;
                }

                remaining--;
                if (remaining < 0)
                    break;

                if (!this.channel.TryReadCharacter(out character, out available))
                    break;
            }

            // The echo is written once after the loop and then cleared.
            if (this.textWriter != null) {
                this.textWriter.Write(this.echoBuffer.ToString());
                this.echoBuffer.Length = 0;
            }
            this.terminal.FlushAll();
            this.terminal.ScrollDown();
            this.terminal.ClearDisplay();
        }

        public bool Run(ScriptRunContext runContext, Action<StringBuilder> onOutput) {
            try {
                this.context = runContext;
                this.terminal.BeginUpdate();
                this.ProcessInput();
                // The flag is read before the finally block clears it, so the caller learns
                // whether a script event stopped the batch.
                return this.breakRequested;
            }
            finally {
                this.terminal.EndUpdate();
                this.breakRequested = false;
                this.context = null;
                // Input is merged with the output only when recording captured something; the
                // callback sees the output buffer before both buffers are emptied.
                if (this.inputBuffer.Length > 0) {
                    this.recorder.MergeBuilders(this.inputBuffer, this.outputBuffer);
                }
                if (onOutput != null) {
                    onOutput(this.outputBuffer);
                }
                this.inputBuffer.Length = 0;
                this.outputBuffer.Length = 0;
            }
        }

        private TextWriter textWriter;

        public void SetOutput(TextWriter writer) {
            // Setting the same writer again does nothing, so the current screen text is not echoed
            // twice.
            if (this.textWriter == writer)
                return;

            this.textWriter = writer;
            // Resetting lastTick makes the first batch on a new writer record a baseline instead
            // of emitting a delay.
            this.lastTick = null;
            if (writer != null) {
                this.textWriter.Write(this.sink.LastText);
            }
        }

        public void WritePrompt() {
            // The cast needs the sink to be a TerminalDisplay, which the constructor provides.
            this.Write(string.Format("{0}{1}{2}", VendorSequences.DisableSequence, ((TerminalDisplay)(object)this.sink).LastText, VendorSequences.EnableSequence));
        }

        public void Write(string text) {
            if (this.textWriter == null)
                return;

            // While the sink is read-only, text is queued rather than dropped, and FlushQueue
            // emits it later.
            if (!this.sink.IsReadOnly)
                this.textWriter.Write(text);
            else{
                this.pendingWrites.Enqueue(text);
            }
        }

        private void ReportDelay(int tick) {
            if (this.textWriter != null) {
                if (this.lastTick.HasValue) {
                    int elapsed = tick - this.lastTick.Value;
                    // Short gaps leave lastTick unchanged, so they add up: with lastTick 1000, a
                    // tick of 1030 emits nothing, while 1050 emits a 50 marker and moves lastTick
                    // to 1050.
                    if (elapsed >= 40) {
                        this.Write(VendorSequences.BuildSequence(elapsed));
                        this.lastTick = tick;
                    }
                }
                else {
                    this.lastTick = tick;
                }
            }
        }

        private void FlushQueue() {
            // Draining needs both a writable sink and a writer; otherwise queued text waits for a
            // later call.
            if (!this.sink.IsReadOnly && this.textWriter != null) {
                while (this.pendingWrites.Count > 0) {
                    this.textWriter.Write(this.pendingWrites.Dequeue());
                }
            }
        }

        private class EventedTerminalCore : ScreenBuffer {
            private readonly TerminalController owner;

            public EventedTerminalCore(TerminalController controller, ITerminalBuffer terminalBuffer)
                : base(terminalBuffer) {
                this.owner = controller;
            }

            public override void WriteCharacter(char character) {
                // Each character is reported to the script events with the current top and right
                // margins before the base write, then appended to the output buffer that Run hands
                // out.
                ScriptRunContext runContext = this.owner.context;
                if (runContext != null)
                    runContext.Events.ReplaceChar(character, this.TopMargin, this.RightMargin);

                base.WriteCharacter(character);
                this.owner.outputBuffer.Append(character);
            }

            protected override void OnAfterChange() {
                ScriptRunContext runContext = this.owner.context;
                // Each change overwrites breakRequested with the latest evaluation result.
                if (runContext != null)
                    this.owner.breakRequested = runContext.EvaluateEvents();
            }

            protected override void OnReset() {
                // A reset rewrites the last screen text as a prompt and, during a run, resizes the
                // event region to bottom margin by width.
                this.owner.WritePrompt();
                if (this.owner.context != null) {
                    this.owner.context.Events.ResizeRegion(new Size(this.BottomMargin, this.Width));
                }
            }
        }
    }
}
