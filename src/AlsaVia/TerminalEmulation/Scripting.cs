/*
 * Drives a terminal session from script code. It sends text, keys, commands, break codes and mouse
 * reports out through an outgoing stream, and reads incoming data through a TerminalController
 * until script events match. Reads funnel into WaitForCore, which polls ReadData with a wait
 * bounded by the nearest Delay, Duration or Timeout deadline, then hands each chunk and a
 * ScriptRunContext to TerminalController.Run. AppendReceivedData collects the text that ReadUntil
 * later returns and trims. Reads open a session on sessionLock through BeginSession, which is
 * refused while the thread from StartBackgroundReceiving loops over ProcessCore; sends other than
 * SendCommand take only translatorLock.
 */
using System;
using System.Threading;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Timeout             = System.Threading.Timeout;
using TextWriter          = System.IO.TextWriter;
using ConsoleModifiers    = System.ConsoleModifiers;
using ConsoleKey          = System.ConsoleKey;
using ConsoleKeyInfo      = System.ConsoleKeyInfo;
using ArgumentNullException = System.ArgumentNullException;
using ArgumentOutOfRangeException = System.ArgumentOutOfRangeException;
using ArgumentException     = System.ArgumentException;
using ObjectDisposedException = System.ObjectDisposedException;
using Exception             = System.Exception;

namespace AlsaVia.TerminalEmulation
{
    /// <summary>
    /// Passes itself to its own TerminalController in the constructor, and its IRecordWriter
    /// members turn MergeBuilders calls into DataReceived events.
    /// </summary>
    public class Scripting : IRecordWriter
    {
        /// <summary>
        /// Upper bound for the counter in DetectPromptCore; because that loop runs while tries
        /// &lt;= 20, up to 21 waits happen before detection gives up.
        /// </summary>
        const int MaxDetectTries = 20;
        const char NULL_KEY_CHAR = '\uFFFF';

        /// <summary>
        /// True only for the span of ReadUntilCore and DetectPromptCore, so received text is
        /// collected even when HoldReceivedData is false.
        /// </summary>
        bool readingUntil;
        /// <summary>
        /// Text collected since the last ResetReceivedData; its string form is cached in
        /// receivedDataCached, and only ResetReceivedData clears that cache.
        /// </summary>
        StringBuilder receivedData;
        string receivedDataCached;
        /// <summary>
        /// Keeps the Prompt text exactly as set, prefix included, for logging; promptRegex holds
        /// the compiled matcher, or null when no prompt is set.
        /// </summary>
        string prompt;
        Regex promptRegex;
        TerminalOptions terminalOptions;
        readonly ILoggingTerminal controlImplementation;
        readonly TerminalController channelHandler;
        readonly IKeyMapper inputTranslator;
        readonly object translatorLock;
        readonly IOutgoingStream terminalEmulation;
        /// <summary>
        /// Used two ways: as a Monitor through lock for short checks, and as an ExclusiveLock whose
        /// Acquire result is disposed to end a session.
        /// </summary>
        readonly ExclusiveLock sessionLock;
        /// <summary>
        /// Non-null while the background receiving thread runs, which makes BeginSession refuse new
        /// sessions; stopRequested is volatile because that thread reads it outside any lock on
        /// every loop pass.
        /// </summary>
        Thread backgroundScriptingThread;
        volatile bool stopRequested;
        /// <summary>
        /// Buttons the mouse code has reported as down; ShouldSendButton consults it so a held
        /// button is not reported again, and a Second-phase event removes buttons from it.
        /// </summary>
        CharacterSetFlags pressedButtons;
        bool autoPrompt;
        bool trimReadUntil;
        bool holdReceivedData;
        ScriptMatch lastResult;
        /// <summary>
        /// Idle limit for WaitForCore; it is compared against Environment.TickCount differences, so
        /// it is in milliseconds.
        /// </summary>
        int timeout;
        /// <summary>
        /// Stays null until a read reports the channel closed; ReadData then copies
        /// channelHandler.PendingTimeout here.
        /// </summary>
        int? finalExitCode;

        /// <summary>
        /// Reused six-byte mouse report: ESC, '[', 'M', then one byte each for button code, column
        /// and row.
        /// </summary>
        readonly byte[] mouseBuffer = new byte[6];
        /// <summary>
        /// -1 means no position is remembered, so the next Third-phase event is sent wherever it
        /// happens.
        /// </summary>
        int lastMouseX = -1;
        int lastMouseY = -1;

        /// <summary>
        /// The same channel object serves as both the outgoing stream and the incoming channel.
        /// </summary>
        internal Scripting (ChannelHost channel, ILoggingTerminal terminal, ITerminalBuffer buffer)
            : this (channel, channel, terminal, buffer)
        {
        }

        /// <summary>
        /// Sets the defaults: ReadUntil results are trimmed, received data is kept, and the idle
        /// timeout is 60000 ms.
        /// </summary>
        Scripting (IOutgoingStream output, IIncomingChannel input, ILoggingTerminal terminal, ITerminalBuffer buffer)
        {
            channelHandler = new TerminalController (output, input, buffer, this);
            inputTranslator = new KeyInputTranslator ();
            translatorLock = new object ();
            terminalEmulation = output;
            controlImplementation = terminal;
            TrimReadUntilResponse = true;
            HoldReceivedData = true;
            Timeout = 60000;
            readingUntil = false;
            receivedData = new StringBuilder ();
            sessionLock = new ExclusiveLock ();
        }

        internal TerminalController Receiver {
            get {
                return channelHandler;
            }
        }

        public ITerminal Terminal {
            get {
                return controlImplementation;
            }
        }
        
        /// <summary>
        /// Returns null, not an empty string, when HoldReceivedData is off, even though ReadUntil
        /// still collects text internally while it runs.
        /// </summary>
        public string ReceivedData {
            get {
                if (!HoldReceivedData)
                    return null;

                return ReceivedText;
            }
        }
        
        /// <summary>
        /// Builds the string once per reset; AppendReceivedData adds to the builder but leaves the
        /// cached string in place.
        /// </summary>
        internal string ReceivedText {
            get {
                if (receivedDataCached == null)
                    receivedDataCached = receivedData.ToString ();

                return receivedDataCached;
            }
        }

        public string Prompt {
            get {
                return prompt;
            }
            // The prefix picks how the rest is read. 'mask:' goes through
            // CommonHelper.BuildWildcardRegex, 'regex:' is used as a pattern unchanged, and
            // 'string:' or no prefix is escaped into a literal. For example, plain 'a.b' becomes
            // the pattern 'a\.b', so the dot only matches a dot. Setting null clears promptRegex,
            // which makes ReadUntilPrompt throw.
            set {
                prompt = value;
                if (value == null) {
                    promptRegex = null;
                    return;
                }
                
                if (value.StartsWith ("mask:")) {
                    value = value.Substring (5);
                    promptRegex = CommonHelper.BuildWildcardRegex (value, true, false, false);
                    return;
                }
                else if (value.StartsWith ("regex:")) {
                   value = value.Substring (6);
                }
                else if (value.StartsWith ("string:")) {
                    value = value.Substring (7);
                    value = Regex.Escape (value);
                }
                else {
                    value = Regex.Escape (value);
                }

                promptRegex = new Regex (value);
            }
        }

        public bool AutoMatchPrompt {
            get {
                return autoPrompt;
            }
            set {
                autoPrompt = value;
            }
        }

        public bool TrimReadUntilResponse {
            get {
                return trimReadUntil;
            }
            set {
                trimReadUntil = value;
            }
        }
        
        public bool HoldReceivedData {
            get {
                return holdReceivedData;
            }
            set {
                holdReceivedData = value;
            }
        }

        /// <summary>
        /// Only ReadUntilCore assigns a match here; ResetReceivedData sets it back to null at the
        /// start of every read.
        /// </summary>
        public ScriptMatch LastResult {
            get { 
                return lastResult; 
            }
            private set {
                lastResult = value;
            }
        }
  
        public int Timeout {
            get {
                return timeout;
            }
            set {
                timeout = value;
            }
        }

        public int? FinalExitCode {
            get { 
                return finalExitCode; 
            }
            private set {
                finalExitCode = value;
            }
        }

        internal event DataReceivedEventHandler DataReceived;

        /// <summary>
        /// These options reach both the key translator and the controller. SendTranslated and
        /// SendCommandCore read terminalOptions, so this call has to come before any text or key is
        /// sent.
        /// </summary>
        internal void SetOptions (TerminalOptions options)
        {
            terminalOptions = options;

            inputTranslator.KeyOptions = options;
            channelHandler.SetOptions (options);
        }

        internal void SetTraceOutput (TextWriter writer)
        {
            channelHandler.SetOutput (writer);
        }

        /// <summary>
        /// Clears collected text, its cache, the terminal's pending state and LastResult.
        /// WaitForCore and ProcessCore call this at the start of every read, so collected text only
        /// covers the latest call.
        /// </summary>
        internal void ResetReceivedData() 
        {
            receivedDataCached = null;
            receivedData.Length = 0;
            channelHandler.Terminal.ResetPending();
            LastResult = null;
        }

        /// <summary>
        /// Acquires sessionLock directly rather than through BeginSession, so it is not refused
        /// while background receiving runs. IsReady is checked again once the lock is held, because
        /// it can change while waiting for the lock.
        /// </summary>
        public void Close()
        {
            if (!channelHandler.IsReady)
                return;

            using (sessionLock.Acquire ()) {
                if (!channelHandler.IsReady)
                    return;

                ResetReceivedData ();
                channelHandler.Pump ();
                controlImplementation.Activate ();
            }
        }

        /// <summary>
        /// With AutoMatchPrompt on, the requested event is OR-ed with ScriptEvent.Prompt. Every
        /// CheckFor, WaitFor and ReadUntil therefore also completes when the prompt appears.
        /// </summary>
        ScriptEvent ApplyAutoPrompt (ScriptEvent scriptEvent)
        {
            if (AutoMatchPrompt)
                return ScriptEvent.Or (scriptEvent, ScriptEvent.Prompt);

            return scriptEvent;
        }
        
        /// <summary>
        /// Evaluates the event once against what the terminal already holds. It does not read from
        /// the channel, open a session or wait.
        /// </summary>
        public ScriptMatch CheckFor (ScriptEvent scriptEvent)
        {
            if (scriptEvent == null)
                throw new ArgumentNullException ("scriptEvent", "Value cannot be null.");   
            
            LogCall ("CheckFor", scriptEvent);

            scriptEvent = ApplyAutoPrompt (scriptEvent);

            ScriptRunContext session = new ScriptRunContext (scriptEvent, promptRegex, channelHandler.Terminal);
            session.EvaluateEvents ();

            return session.Match;
        }
        
        
        /// <summary>
        /// The events are combined with OR, so any one of them completes the check.
        /// </summary>
        public ScriptMatch CheckFor (params ScriptEvent[] events)
        {
            return CheckFor (ScriptEvent.Or (events));
        }
        
        /// <summary>
        /// Holds the Monitor on sessionLock only for the checks, then returns sessionLock.Acquire()
        /// for the caller to dispose with using. Sessions nest on one thread: ReadLine opens one,
        /// ReadUntilCore another and WaitForCore a third. Reads pass false for requireConnection,
        /// so they run even when IsReady is false.
        /// </summary>
        internal IDisposable BeginSession (bool requireConnection = true)
        {
            lock (sessionLock) {
                if (requireConnection && !channelHandler.IsReady)
                    throw new TerminalException (TerminalExceptionStatus.OperationFailure, 
                                                 "The underlying channel is not connected.");
                
                // The background thread opens its own session before setting this field, and
                // afterwards it calls ProcessCore directly. This check therefore blocks only
                // sessions requested after the thread has started.
                if (backgroundScriptingThread != null)
                    throw new TerminalException (TerminalExceptionStatus.OperationFailure,
                                                 "Cannot receive and process data while in 'automatic' processing mode. " 
                                                 + "Use TerminalControl.SetDataProcessingMode method to disable automatic processing first.");
                                                 
                return sessionLock.Acquire ();
            }
        }
        
        [AsyncPattern]
        public ScriptMatch WaitFor (ScriptEvent scriptEvent)
        {
            if (scriptEvent == null)
                throw new ArgumentNullException ("scriptEvent", "Value cannot be null.");

            return WaitForCore (scriptEvent);
        }
        
        /// <summary>
        /// Each pass waits at most until the nearest deadline: the next Delay, the next Duration or
        /// the idle Timeout. Example with delayLeft 400, durationLeft 1000, Timeout 60000 and
        /// nothing received: it waits 400, sees waitTime == delayLeft and evaluates the events; if
        /// they are not complete, it loops. Received data resets the idle clock, so Timeout limits
        /// silence between chunks, not total time.
        /// </summary>
        ScriptMatch WaitForCore (ScriptEvent scriptEvent)
        {
            // Subtracting TickCount values yields correct spans even across its wraparound,
            // because int subtraction wraps too.
            int processStartedAt = Environment.TickCount;

            int lastDataReceivedAt = Environment.TickCount;
            int sinceLastRead = 0;

            LogCall ("WaitFor", scriptEvent);

            using (BeginSession (false)) {

                scriptEvent = ApplyAutoPrompt (scriptEvent);
                
                ScriptRunContext session = new ScriptRunContext (scriptEvent, promptRegex, channelHandler.Terminal);
                session.ProcessStartedAt = processStartedAt;
                
                // Reset after the session context is built, so collected text starts with this
                // call's data.
                ResetReceivedData ();

                bool closed;
                while (true) {
                    int delayLeft = session.GetTimeUntilNextDelay (sinceLastRead); // Delay 
                    int durationLeft = session.GetTimeUntilNextDuration (Environment.TickCount - processStartedAt); // Duration
                    // Counted from the last received data and clamped to 0, so a lapsed timeout
                    // polls without waiting.
                    int timeoutLeft = Math.Max (0, Timeout - sinceLastRead); // Timeout
                    int waitTime = Math.Min (Math.Min (delayLeft, durationLeft), timeoutLeft);

                    LogVerbose (LogLevel.Debug, "WaitFor: polling data for max {0} ms.", waitTime);

                    // A negative result means the channel closed; zero means nothing arrived
                    // within waitTime.
                    int received = ReadData (waitTime);

                    if (received > 0) {
                        lastDataReceivedAt = Environment.TickCount;                        
                        sinceLastRead = 0;
                        
                        LogVerbose (LogLevel.Debug, "WaitFor: data received, reset last data received time stamp.", null);
                        
                        LogVerbose (LogLevel.Debug, "WaitFor: processing received data.", null);
                        
                        // Run feeds the chunk through the terminal and the session, with
                        // AppendReceivedData collecting the text; true means the requested event
                        // matched.
                        if (channelHandler.Run (session, AppendReceivedData))
                            return session.Match;

                        continue;
                    }

                    sinceLastRead = Environment.TickCount - lastDataReceivedAt;
                    
                    LogVerbose (LogLevel.Debug, "WaitFor: no data received in {0} ms.", waitTime);
                    LogVerbose (LogLevel.Debug, "WaitFor: last data received {0} ms ago.", sinceLastRead);
                    
                    // The loop ends when the channel closed or when Timeout alone was the nearest
                    // deadline. If waitTime equals both delayLeft and timeoutLeft, the delay
                    // branch wins and the loop goes on.
                    closed = received < 0;
                    bool delayElapsed = waitTime == delayLeft && !closed;
                    bool durationElapsed = waitTime == durationLeft && !closed;
                    if (!delayElapsed && !durationElapsed)
                        break;

                    LogVerbose (LogLevel.Debug, "WaitFor: evaluating ScriptEvent.Delay and/or ScriptEvent.Duration.", null);
                    // The Delay evaluation uses the idle time since the last data, the same
                    // measure the timeout uses.
                    session.ElapsedDelay = sinceLastRead;

                    if (session.EvaluateEvents ()) {
                        LogVerbose (LogLevel.Debug, "WaitFor: ScriptEvent.Delay and/or ScriptEvent.Duration successfuly evaluated.", null);
                        return session.Match;
                    }

                    LogVerbose (LogLevel.Debug, "WaitFor: " + 
                                     "ScriptEvent.Delay and/or ScriptEvent.Duration is not enough to complete all script events. " +
                                     "Continue wait for other data.", null);
                }

                // Closed and Timeout can themselves be requested events; if one of them matches,
                // it is returned as a result instead of an exception being thrown.
                SequenceKind timeOutReason = closed ? SequenceKind.Closed : SequenceKind.Timeout;
                LogVerbose (LogLevel.Debug, "WaitFor: ScriptEvent.{0} successfuly evaluated.", new[] { closed ? "Closed" : "Timeout" });
                if (session.TryMatchEvent (timeOutReason))
                    return session.Match;

                if (closed)
                    throw new TerminalException (TerminalExceptionStatus.ReceivingError, "Connection closed.");

                throw new TerminalException (TerminalExceptionStatus.Timeout, "Response reading timed out.");
            }
        }
        
        [AsyncPattern]
        public ScriptMatch WaitFor (params ScriptEvent[] events)
        {
            return WaitFor (ScriptEvent.Or (events));
        }
        
        /// <summary>
        /// Unlike ProcessCore, this neither calls channelHandler.Run nor collects text; it only
        /// performs the read inside a session.
        /// </summary>
        internal int PollReceive (int waitTime)
        {
            int result;

            using (BeginSession (false)) {
                result = ReadData (waitTime);
            }
            return result;
        }
        
        /// <summary>
        /// Reads go through here so a closed channel is handled in one place: the exit code is
        /// stored and the terminal control is activated.
        /// </summary>
        int ReadData (int waitTime)
        {
            int readBytesCount = channelHandler.ReadWithTimeout (waitTime);
            
            if (readBytesCount < 0) {
                FinalExitCode = channelHandler.PendingTimeout;
                controlImplementation.Activate ();
            }
            
            return readBytesCount;
        }

        /// <summary>
        /// Start handshake: the caller holds sessionLock while starting the thread, so the thread
        /// blocks on the same lock until the caller leaves it. The thread then opens its own
        /// session, records itself and signals manualResetEvent. The caller waits up to 10 s and
        /// rethrows any exception the thread captured.
        /// </summary>
        internal void StartBackgroundReceiving ()
        {
            // Creates another thread that receives data asynchronously until it's closed

            Exception exception = null;
            ManualResetEvent manualResetEvent = null;

            ThreadStart threadStart = delegate {
                IDisposable session;

                lock (sessionLock) {
                    try {
                        try {
                            session = BeginSession (false);
                            backgroundScriptingThread = Thread.CurrentThread;
                        } catch (Exception ex) {
                            exception = ex;
                            return;
                        }
                    } finally {
                        // The caller closes the event after its wait, which may already have timed
                        // out, so a Set on a closed event is ignored.
                        try { manualResetEvent.Set (); } catch (ObjectDisposedException) { }
                    }
                }

                try {
                    while (true) {
                        if (stopRequested)
                            break;

                        // ProcessInternal cannot be used here: it opens a session, which
                        // BeginSession refuses now that backgroundScriptingThread is set. The 100
                        // ms wait bounds how long a stop request goes unnoticed.
                        TerminalState state = ProcessCore (100, null);
                        if (state == TerminalState.Disconnected)
                            break;
                    }
                } catch (ObjectDisposedException) {
                } catch (Exception ex) {
                    // An ObjectDisposedException ends the loop silently; any other exception is
                    // written to the terminal's log and also ends it.
                    controlImplementation.LogException (ex);
                } finally {
                    // Clearing the thread and stopRequested under the lock lets a later
                    // StartBackgroundReceiving begin again.
                    lock (sessionLock) {
                        backgroundScriptingThread = null;
                        stopRequested = false;
                        session.Dispose ();
                    }
                }
            };

            lock (sessionLock) {
                // Returns quietly if a thread already runs or a stop is still pending.
                if (backgroundScriptingThread != null) 
                    return;
                
                if (stopRequested)
                    return;

                // BeginSession(true) makes the start fail when the channel is not ready or a
                // background thread exists. This session ends before the new thread can take the
                // lock.
                using (BeginSession (true)) {
                    manualResetEvent = new ManualResetEvent (false);

                    Thread bgThread = new Thread (threadStart);
                    bgThread.IsBackground = true;
                    bgThread.Name = "Background data receiving thread";
                    bgThread.Start ();
                }
            }

            try {
                // Waiting until the tread has been actually started, and data receiving running
                if (!manualResetEvent.WaitOne (10000 /* 10 seconds */, false))
                    throw new TerminalException (TerminalExceptionStatus.ProcessingError,
                                                 "Unable to start background data processing.");
            } finally {
                manualResetEvent.Close ();
            }

            if (exception != null) {
                throw exception;
            }
        }

        /// <summary>
        /// Asks the thread to stop, then joins in 10 ms steps, calling pumpAction between steps,
        /// and throws after 10 s. The lock is released before joining because the thread needs it
        /// in its finally block. pumpAction runs once more in the finally, also when there is no
        /// thread or the wait failed.
        /// </summary>
        internal void StopBackgroundReceiving (Action pumpAction) 
        {
            Thread thread;

            try {
                lock (sessionLock) {
                    thread = backgroundScriptingThread;
                    if (thread == null)
                        return;
                    
                    stopRequested = true;
                }

                int waitStartedAt = Environment.TickCount;
                
                while (!thread.Join (10)) {
                    if (pumpAction != null)
                        pumpAction ();
                    
                    int diffTime = Environment.TickCount - waitStartedAt;
                    
                    if (diffTime > 10000)
                        throw new TerminalException (TerminalExceptionStatus.ProcessingError, 
                                                     "Unable to stop background data processing.");
                }
            }
            finally {
                if (pumpAction != null)
                    pumpAction ();
            }
        }
        
        /// <summary>
        /// Reads once, runs the data through the controller and reports DataReceived,
        /// NoDataAvailable or Disconnected.
        /// </summary>
        [AsyncPattern]
        public TerminalState Process (int timeout)
        {
            return ProcessInternal (timeout, null);
        }
        
        [AsyncPattern]
        public TerminalState Process ()
        {
            // Uses the Timeout property as the wait for one read.
            return ProcessInternal (Timeout, null);
        }

        /// <summary>
        /// When output is given, it receives a copy of every processed chunk regardless of
        /// HoldReceivedData.
        /// </summary>
        internal TerminalState ProcessInternal (int waitTime, StringBuilder output)
        {
            TerminalState result;
            using (BeginSession (false)) {
                result = ProcessCore (waitTime, output);
            }

            return result;
        }
        
        TerminalState ProcessCore (int waitTime, StringBuilder output)
        {
            ResetReceivedData ();
            
            if (controlImplementation.IsDisposed) {
                return TerminalState.Disconnected;
            }

            int received = ReadData (waitTime);
            
            if (received < 0) {
                return TerminalState.Disconnected;
            }
            
            if (received == 0) {
                return TerminalState.NoDataAvailable;
            }

            channelHandler.Run (null, delegate (StringBuilder receivedText) {
                // Skips building the string when the text is not held, not needed for ReadUntil
                // and not requested through output.
                if (!HoldReceivedData && !readingUntil && output == null) {
                    return;
                }
                string text = receivedText.ToString ();
                if (HoldReceivedData || readingUntil)
                    receivedData.Append (text);

                if (output != null)
                    output.Append (text);
            });
            
            // Reports DataReceived whether or not Run found anything; no script session is passed
            // to Run.
            return TerminalState.DataReceived;
        }
        
        #region Send methods
        
        /// <summary>
        /// Requires both IsOpen and IsEncrypted, the same pair EnsureConnected demands. It is
        /// separate from the explicit IRecordWriter.IsRecording near the end.
        /// </summary>
        internal bool IsRecording {
            get {
                return terminalEmulation.IsOpen && terminalEmulation.IsEncrypted;
            }
        }
        
        internal void EnsureConnected ()
        {
            if (!terminalEmulation.IsOpen)
                throw new TerminalException (TerminalExceptionStatus.OperationFailure,
                                                "Cannot send data because the terminal is not bound to a channel.");

            if (!terminalEmulation.IsEncrypted)
                throw new TerminalException (TerminalExceptionStatus.OperationFailure,
                                                "Cannot send data because the underlying channel is not connected.");
        }
        
        /// <summary>
        /// Sends raw bytes without key translation or local echo. For example, offset 2 and count 3
        /// on a 4-byte array fail because 5 &gt; 4.
        /// </summary>
        [AsyncPattern]
        public void SendData (byte[] data, int offset, int count)
        {
            if (data == null)
                throw new ArgumentNullException ("data");

            if (offset < 0)
                throw new ArgumentOutOfRangeException ("offset");

            if (count < 0)
                throw new ArgumentOutOfRangeException ("count");

            if (offset + count > data.Length)
                throw new ArgumentException ("The sum of offset and count is larger than the buffer length.");

            EnsureConnected ();
            
            SendDataCore (data, offset, count);
        }
        
        void SendDataCore (byte[] data, int offset, int count)
        {
            terminalEmulation.SendBytes (data, offset, count);
        }

        /// <summary>
        /// With LocalEcho, the translated text goes to the local screen first. The connection check
        /// runs before the echo, so nothing is echoed when sending would fail.
        /// </summary>
        void SendTranslated (string text)
        {
            if (terminalOptions.LocalEcho) {
                EnsureConnected ();
                controlImplementation.Screen.Write (text);
            }
            EnsureConnected ();
            
            terminalEmulation.SendText (text);
        }

        [AsyncPattern]
        public void Send (string text)
        {
            if (text == null)
                throw new ArgumentNullException ("text");

            SendTextCore (text);
        }

        /// <summary>
        /// Translator calls are serialized under translatorLock rather than sessionLock, so sends
        /// are not blocked by a running read or by background receiving.
        /// </summary>
        void SendTextCore (string text)
        {
            string translatedText;

            lock (translatorLock) {
                translatedText = inputTranslator.TranslateText (text);
            }
            
            SendTranslated (translatedText);
        }

        [AsyncPattern]
        public void Send (ConsoleKeyInfo key)
        {
            SendKey (key);
        }
        
        void SendKey (ConsoleKeyInfo keyInfo)
        {
            string translatedText;
            lock (translatorLock) {
                translatedText = inputTranslator.TranslateKey (keyInfo);
            }
            SendTranslated (translatedText);
        }
        
        [AsyncPattern]
        public void Send (FunctionKey key)
        {
            Send (key, default (ConsoleModifiers));
        }
        
        /// <summary>
        /// Each modifier flag is tested on its own: Shift|Control gives shift and control true and
        /// alt false. The FunctionKey value is cast straight to ConsoleKey.
        /// </summary>
        [AsyncPattern]
        public void Send (FunctionKey key, ConsoleModifiers modifiers)
        {
            SendKey (new ConsoleKeyInfo (NULL_KEY_CHAR, (ConsoleKey)key, 
                                                            (modifiers & ConsoleModifiers.Shift) == ConsoleModifiers.Shift,
                                                            (modifiers & ConsoleModifiers.Alt) == ConsoleModifiers.Alt,
                                                            (modifiers & ConsoleModifiers.Control) == ConsoleModifiers.Control));
        }
        
        [AsyncPattern]
        public void Send (ConsoleKey key, ConsoleModifiers modifiers)
        {
            SendKey (new ConsoleKeyInfo (NULL_KEY_CHAR, key, 
                                                            (modifiers & ConsoleModifiers.Shift) == ConsoleModifiers.Shift,
                                                            (modifiers & ConsoleModifiers.Alt) == ConsoleModifiers.Alt,
                                                            (modifiers & ConsoleModifiers.Control) == ConsoleModifiers.Control));
        }
        
        public void SendBreak (int breakLength)
        {
            EnsureConnected ();

            terminalEmulation.SendCode (breakLength);
        }
        
        public void KeepAlive ()
        {
            EnsureConnected ();

            terminalEmulation.FlushOutput ();
        }

        /// <summary>
        /// Rejects C0 controls below 0x20 other than ESC, CR and LF, and everything from 0x7F
        /// through 0x9F. For example, 'ls\t' fails on the tab, while ESC sequences pass.
        /// </summary>
        public void SendCommand (string command)
        {
            char[] chars = command.ToCharArray ();
            for (int i = 0; i < chars.Length; ++i) {
                if (chars[i] != 27
                    && chars[i] != '\r' && chars[i] != '\n'
                    && (chars[i] < 0x0020 || (chars[i] >= 0x007f && chars[i] <= 0x009f)))
                {
                    throw new TerminalException (TerminalExceptionStatus.UnclassifiableError, "The command contains some invalid characters. " +
                     "Please try to use SendData method instead.");    
                }
            }
            
            SendCommandCore (command);
        }
        
        /// <summary>
        /// Opens a session that requires a connection, appends the configured newline, sends, then
        /// waits for one Line event. A timeout or close surfaces as WaitForCore's
        /// TerminalException, and the wait resets any text collected before it.
        /// </summary>
        void SendCommandCore (string command) 
        {
            LogVerbose (LogLevel.Info, "SendCommand({0})", new [] {
                command
            });
            using (BeginSession ()) {
                SendTextCore (command + terminalOptions.GetNewLineText ());
                WaitForCore (ScriptEvent.Line);
            }
        }
        #endregion //Send methods
        #region Read methods
        
        [AsyncPattern]
        public char ReadChar ()
        {
            return ReadCharCore ();
        }
        
        /// <summary>
        /// Reads until one Char event inside its own session and returns the first character of the
        /// collected text.
        /// </summary>
        char ReadCharCore ()
        {
            char result;

            using (BeginSession (false)) {
                result = ReadUntil (ScriptEvent.Char) [0];
            }
            return result;
        }
        
        [AsyncPattern]
        public string ReadLine ()
        {
            return ReadLineCore ();
        }
        
        string ReadLineCore ()
        {
            string result;

            using (BeginSession (false)) {
                result = ReadUntilCore (ScriptEvent.Line);
            }
            return result;
        }
        
        [AsyncPattern]
        public string ReadUntilPrompt ()
        {
            // promptRegex stays null until Prompt is set or detected, and then there is nothing to
            // match.
            if (promptRegex == null)
                throw new TerminalException (TerminalExceptionStatus.OperationFailure,
                    "Cannot perform operation, please specify the Prompt property first.");

            return ReadUntilPromptCore ();
        }
        
        string ReadUntilPromptCore ()
        {
            string result;

            using (BeginSession (false)) {
                result = ReadUntilCore (ScriptEvent.Prompt);
            }
            return result;
        }
        
        [AsyncPattern]
        public string ReadUntil (ScriptEvent scriptEvent)
        {
            if (scriptEvent == null)
                throw new ArgumentNullException ("scriptEvent", "Value cannot be null.");
            
            return ReadUntilCore (scriptEvent);
        }
        
        /// <summary>
        /// readingUntil forces AppendReceivedData to keep text even when HoldReceivedData is off,
        /// so the returned string is complete; the finally restores it. LastResult keeps the match
        /// for the caller.
        /// </summary>
        string ReadUntilCore (ScriptEvent scriptEvent)
        {
            LogCall ("ReadUntil", scriptEvent);
            
            using (BeginSession (false)) {
                try {
                    readingUntil = true;

                    ResetReceivedData ();
                    
                    LastResult = WaitForCore (scriptEvent);
                    string resultString = ReceivedText;

                    if (TrimReadUntilResponse) {
                        resultString = TrimResponse (resultString, scriptEvent);
                    }
                    
                    return resultString;
                }
                finally {
                    readingUntil = false;
                }
            }
        }
        
        /// <summary>
        /// Walks the event tree and trims only endings tied to Prompt and Line events. And and Or
        /// trim for First and then Second, Not trims for its First, and other kinds leave the text
        /// unchanged.
        /// </summary>
        string TrimResponse (string text, ScriptEvent scriptEvent)
        {
            if (scriptEvent.Equals (ScriptEvent.Prompt))
                scriptEvent = scriptEvent.First;

            switch (scriptEvent.Id) {
                case SequenceKind.And:
                case SequenceKind.Or:
                    text = TrimResponse (text, scriptEvent.First);
                    text = TrimResponse (text, scriptEvent.Second);
                    break;
                case SequenceKind.Not:
                    text = TrimResponse (text, scriptEvent.First);
                    break;
                case SequenceKind.Prompt:
                    // Only a match that ends exactly at the end of the text is cut. Match returns
                    // the first hit, so a first hit earlier in the text leaves it unchanged. For
                    // example, 'ls\r\nuser$ ' with prompt 'user$ ' becomes 'ls\r\n'.
                    Match prompt = promptRegex.Match (text);
                    if (prompt.Success && prompt.Index + prompt.Length == text.Length) {
                        text = text.Substring (0, prompt.Index);
                    }
                    break;
                case SequenceKind.Line:
                    // Removes every trailing CR and LF; for example, 'abc\r\n\r\n' becomes 'abc'.
                    text = text.TrimEnd (new [] {'\r', '\n'});
                    break;
            }
            return text;
        }
        
        [AsyncPattern]
        public string ReadUntil (params ScriptEvent[] events)
        {
            return ReadUntil (ScriptEvent.Or (events));
        }
        
        [AsyncPattern]
        public void DetectPrompt()
        {
            DetectPromptCore ();
        }
        
        /// <summary>
        /// Detects a prompt by pressing Enter and checking whether the text left of the cursor
        /// repeats a row above it. Each pass inspects the screen, sends Enter when needed, then
        /// waits for a Delay event whose length grows by about 15% per pass, truncated to int.
        /// </summary>
        void DetectPromptCore()
        {
            LogCall ("DetectPrompt", null);
            TerminalScreen scr;
            int delay;
            ScriptEvent readSomethingEvent;
            int tries;
            string promptCandidate;
            bool someLineWasSent;
            int lastCursorTop;

            using (BeginSession ()) {
                scr = Terminal.Screen;

                // At least two rows are needed to compare a line with the one above it.
                if (scr.Rows < 2) {
                    throw new TerminalException ("Terminal is too small to automatically detect prompt.");
                }

                try {
                    readingUntil = true;

                    delay = 400;
                    // 0x190 equals the starting delay of 400.
                    readSomethingEvent = ScriptEvent.Delay (0x190);
                    tries = 0;
                    promptCandidate = "";
                    someLineWasSent = false;
                    lastCursorTop = scr.CursorTop;

                    LogVerbose (LogLevel.Debug, "DetectPrompt: starting detection loop.", null);

                    while (tries <= MaxDetectTries) {
                        string[] rows;

                        // A candidate is checked only when the cursor follows some text and is not
                        // on the first row. The cursor must also have moved to another row since
                        // the last Enter, or sit on the last row, where its row number cannot
                        // grow.
                        if (scr.CursorLeft > 0 && scr.CursorTop > 0) {
                            if (lastCursorTop != scr.CursorTop || lastCursorTop == scr.Rows - 1) {
                                // On row 1, the region is rows 0 and 1 up to the cursor column.
                                // Otherwise three rows are read and a blank middle row is skipped,
                                // so prompts separated by an empty line still compare.
                                if (scr.CursorTop == 1) {
                                    rows = scr.GetRegionText (0, scr.CursorTop - 1, scr.CursorLeft, 2);
                                }
                                else {
                                    rows = scr.GetRegionText (0, scr.CursorTop - 2, scr.CursorLeft, 3);
                                    
                                    if (rows[1].Trim ().Length == 0) {
                                        rows = new [] {rows[0], rows[2]};
                                    }
                                    else {
                                        rows = new [] { rows[1], rows[2] };
                                    }
                                }


                                // The earlier row must be non-empty and ordinally equal to the
                                // cursor row, as when two consecutive rows both read 'host$ ' and
                                // the cursor sits just after the second.
                                if (rows[0].Length > 0 && string.CompareOrdinal (rows[0], rows[1]) == 0) {
                                    LogVerbose (LogLevel.Debug, "DetectPrompt: found a prompt.", null);
                                    promptCandidate = rows[0];
                                    break;
                                }
                            }
                        }
            
                        if (scr.CursorLeft > 0) {
                            // Enter is sent on the first pass, or whenever the last wait collected
                            // something; receivedData reflects only that wait because WaitForCore
                            // resets it and readingUntil keeps it.
                            if (receivedData.Length > 0 || !someLineWasSent) {
                                LogVerbose (LogLevel.Debug, "DetectPrompt: another line is needed. Sending ENTER.", null);
                                // Recorded before Enter, so the next pass can tell whether the
                                // cursor moved to a new row.
                                lastCursorTop = scr.CursorTop;
                                Send (FunctionKey.Enter);
                                someLineWasSent = true;
                            }
                        }

                        LogVerbose (LogLevel.Debug, "DetectPrompt: reading data for prompt detection.", null);
                        
                        WaitForCore (readSomethingEvent);
                        
                        ++tries;
                        
                        delay = (int) ((double) delay * 1.15);
                        readSomethingEvent = ScriptEvent.Delay (delay);
                    }
                    
                    // Reached only when all 21 waits passed without a match.
                    if (tries > MaxDetectTries) {
                        throw new TerminalException (TerminalExceptionStatus.OperationFailure, "Unable to detect prompt.");
                    }

                    // Assigned through the Prompt setter, so the setter's prefix rules decide how
                    // the described pattern is compiled.
                    Prompt = PromptParser.DescribePattern (promptCandidate);

                    LogVerbose (LogLevel.Debug, "DetectPrompt: Prompt resolved as {0}.", Prompt);
                }
                finally {
                   readingUntil = false;
                }
            }
        }
        #endregion // Read methods

        /// <summary>
        /// Checks the logger level first, so the event text is only rendered when Info output will
        /// be written. A missing owner or writer means nothing is logged.
        /// </summary>
        void LogCall (string method, ScriptEvent scriptEvent) 
        {
            IVerboseLoggerOwner verboseLoggerOwner = controlImplementation.LoggerOwner;
            IVerboseLogger logWriter = null;
            if (verboseLoggerOwner != null)
                logWriter = verboseLoggerOwner.LogWriter;
            
            if (logWriter != null && logWriter.Level <= LogLevel.Info) {
                controlImplementation.WriteLogFormat (LogLevel.Info, "Scripting", "{0}({1})", new object [] {
                    method,
                    scriptEvent == null ? "" : scriptEvent.ToLogString (prompt, timeout)
                });
            }
        }
        
        void LogVerbose(LogLevel level, string format, params object[] args)
        {
            IVerboseLoggerOwner verboseLoggerOwner = controlImplementation.LoggerOwner;
            IVerboseLogger logWriter = null;

            if (verboseLoggerOwner != null)
                logWriter = verboseLoggerOwner.LogWriter;

            // Same level gate as LogCall; args may be null for messages with no placeholders.
            if (logWriter != null && logWriter.Level <= level) {
                controlImplementation.WriteLogFormat(level, "Scripting", format, args);
            }
        }

        #region Mouse reporting
        void SendMouseBuffer ()
        {
            EnsureConnected ();
            
            terminalEmulation.SendBytes (mouseBuffer, 0, mouseBuffer.Length);
        }

        /// <summary>
        /// Builds an ESC [ M report. Coordinates are offset by '!' (33), so column 0 is sent as 33,
        /// and are capped at 255 to fit a byte; x = 300 gives 255.
        /// </summary>
        internal void SendMouseEvent (int x, int y, LineStyle mode, CharacterSetFlags buttons, ActionPhase phase, bool shift, bool meta, bool control)
        {
            // No button inside CharacterSetFlags.All, or mode 0, leaves nothing to report;
            // Vertical mode also sends nothing.
            if ((buttons & CharacterSetFlags.All) == 0 || mode == 0)
                return;
                
            if (mode != LineStyle.Vertical) {
                // Third-phase events are dropped unless mode shares a bit with 12, and also when
                // they repeat the last reported position.
                if ((phase & ActionPhase.Third) > 0) {
                    if (((int) mode & 12) == 0) {
                        return;
                    }

                    if (lastMouseX == x && lastMouseY == y) {
                        return;
                    }

                    lastMouseX = x;
                    lastMouseY = y;
                }

                x = Math.Min (0xff, '!' + x);
                y = Math.Min (0xff, '!' + y);
                
                mouseBuffer [0] = 0x1b;
                mouseBuffer [1] = (byte)'[';
                mouseBuffer [2] = (byte)'M';
                mouseBuffer [4] = (byte) x;
                mouseBuffer [5] = (byte) y;

                // The button byte starts at 32 and adds 4 for shift, 8 for meta and 16 for
                // control, plus 0x20 in the Third phase. The low bits pick the button. For
                // example, Left with shift and control outside the Third phase gives 32|4|16 = 52.
                int code = 32;
                
                if (shift)
                    code |= 4;

                if (meta)
                    code |= 8;
                    
                if (control)
                    code |= 0x10;
                  
                if (phase == ActionPhase.Third) {
                    code += 0x20;
                }

                // In the Second phase, code|3 is sent without naming a button. The given buttons
                // leave pressedButtons, and the last position is forgotten so the next Third-phase
                // event is sent.
                if (phase == ActionPhase.Second) {
                    mouseBuffer [3] = (byte) (code | 3);
                    SendMouseBuffer ();

                    pressedButtons &= ~buttons;
                    
                    lastMouseY = -1;
                    lastMouseX = -1;
                } 
                else {
                     // At most one report per call, chosen in order Left, Top, Right; all given
                     // buttons are still marked pressed afterwards, even if none was sent.
                     if (ShouldSendButton (phase, buttons, CharacterSetFlags.Left)) {
                        mouseBuffer [3] = (byte) code;
                        SendMouseBuffer ();
                    }
                    else if (ShouldSendButton (phase, buttons, CharacterSetFlags.Top)) {
                        mouseBuffer [3] = (byte) (code | 1);
                        SendMouseBuffer ();
                    }
                    else if (ShouldSendButton (phase, buttons, CharacterSetFlags.Right)) {
                        mouseBuffer [3] = (byte) (code | 2);
                        SendMouseBuffer ();
                    }
    
                    pressedButtons |= buttons;
                }
            }
        }

        /// <summary>
        /// In the Third phase any listed button qualifies. Otherwise a button already in
        /// pressedButtons is skipped, so a held button is not reported twice.
        /// </summary>
        bool ShouldSendButton (ActionPhase phase, CharacterSetFlags buttons, CharacterSetFlags button)
        {
            if (phase == ActionPhase.Third) {
                return (buttons & button) > 0;
            }
            return (buttons & button) > 0 && (pressedButtons & button) == 0;
        }
        #endregion //Mouse reporting

        #region IRecordWriter Members

        /// <summary>
        /// True whenever anything subscribes to DataReceived; unrelated to the internal IsRecording
        /// above, which checks the channel.
        /// </summary>
        bool IRecordWriter.IsRecording {
            get {
                return DataReceived != null;
            }
        }

        /// <summary>
        /// Converts both builders to strings and raises DataReceived; without subscribers nothing
        /// is built.
        /// </summary>
        void IRecordWriter.MergeBuilders (StringBuilder before, StringBuilder after) {
            if (DataReceived != null) {
                DataReceived (this, new DataReceivedEventArgs(before.ToString(), after.ToString()));
            }
        }
        #endregion

        /// <summary>
        /// Callback handed to channelHandler.Run by WaitForCore. Text is kept only when data is
        /// held or a ReadUntil or DetectPrompt is in progress, and receivedDataCached is left as it
        /// is.
        /// </summary>
        void AppendReceivedData (StringBuilder received) {
            if (HoldReceivedData || readingUntil) {
                string text = received.ToString ();
                receivedData.Append (text);
            }
        }
    }
}
