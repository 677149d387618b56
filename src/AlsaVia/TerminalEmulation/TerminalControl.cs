/*
 * Runs a terminal emulator inside a Windows Forms control. It owns a screen buffer (screenBuffer),
 * a ChannelHost, a Scripting object that sends and receives through that host, FileTransfers and a
 * TerminalScreen wrapper, and it routes keyboard, mouse, clipboard, painting, scrolling and
 * resizing to them. User input goes from the key and mouse handlers through SendChar, SendText and
 * SendMouseData into scripting. Callbacks from the receiving side come back through the
 * IActionHandler and ILoggingTerminal members, possibly off the UI thread, and are marshalled onto
 * it. A 100 ms updateTimer merges scroll bar refreshes and delayed resizes, and
 * screenBuffer.SyncRoot guards the buffer state that the scroll, timer and callback paths share.
 * Data is exchanged only after a channel is attached with Bind, BeginBind or BindAsync; Unbind and
 * Dispose detach it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AlsaVia.TerminalEmulation.Interop;
using Region = System.Drawing.Region;
using Timer = System.Windows.Forms.Timer;
using Cursor = System.Windows.Forms.Cursor;

namespace AlsaVia.TerminalEmulation
{
	/// <summary>
	///  Represents a terminal control.
	/// </summary>
	/// <remarks>
	///  TerminalControl is a Windows Forms control which can be used to create terminal emulation applications <br/>
	///  similar to Hyperterminal, Microsoft Windows telnet client and others.
	/// </remarks>
	public class TerminalControl : Control, IActionHandler, ITerminal, ILoggingTerminal
	{
		/// <summary>
		/// Window handle cached on the first message WndProc sees, so later GetUpdateRgn calls
		/// reuse it; DisposeCore resets it to IntPtr.Zero.
		/// </summary>
		private volatile IntPtr windowHandle;
		private readonly ChannelHost channelHost;
		private readonly TerminalScreen2 screenBuffer;
		private readonly Scripting scripting;
		private readonly FileTransfers fileTransfers;
		private readonly TerminalScreen terminalScreen;
		private TerminalOptions options;
		private TextWriter recorder;
		/// <summary>
		/// Lock for binding, unbinding, processing-mode switches and the blink timer. Screen and
		/// scroll state use screenBuffer.SyncRoot instead, and invoke marshalling uses invokeLock.
		/// </summary>
		private readonly object syncRoot;
		/// <summary>
		/// Native GDI region created once in the constructor, only on Windows. WndProc lets
		/// GetUpdateRgn overwrite it whenever message 15 arrives, and DisposeCore deletes it, so
		/// one handle is reused for the life of the control.
		/// </summary>
		private IntPtr clipRegion;
		/// <summary>
		/// Area to repaint. WndProc builds it from clipRegion when GetUpdateRgn returns 3;
		/// otherwise PaintCore builds it from the paint clip rectangle. PaintCore disposes it and
		/// sets it to null after drawing cells.
		/// </summary>
		private Region updateRegion;
		/// <summary>
		/// Brush for pixels outside the cell grid. PaintCore keeps it between paints and recreates
		/// it only when screenBuffer.CurrentColor changes; DisposeCore releases it.
		/// </summary>
		private SolidBrush backgroundBrush;
		private ScrollBar scrollBar;
		/// <summary>
		/// Last Maximum written to the scroll bar by UpdateScrollBar. IActionHandler.Activate
		/// compares fresh values against it to decide whether the bar needs refreshing.
		/// </summary>
		private int scrollMaximum;
		/// <summary>
		/// TickCount of the last completed UpdateScrollBar. It stays null until the first update,
		/// and Activate then treats the elapsed time as int.MaxValue so the first refresh is never
		/// deferred.
		/// </summary>
		private int? lastScrollUpdate;
		private bool clipboardAvailable;
		private bool scrollbackReset;
		private bool mousePasteDisabled;
		/// <summary>
		/// TickCount before which ApplyPendingResize does nothing. ScheduleResize sets it 500 ms
		/// ahead to debounce drag resizing, while SetScreenSize and the TerminalFont setter set it
		/// to now so the resize applies at once.
		/// </summary>
		private int resizeDueTime;
		/// <summary>
		/// resizePending and scrollUpdatePending are the two reasons for updateTimer to keep
		/// ticking; updateTimer_Tick disables the timer once both are false.
		/// </summary>
		private bool resizePending;
		private bool scrollUpdatePending;
		private readonly Timer updateTimer;
		private bool suppressShortcutKeys;
		private bool suppressAltAsMenuKey;
		private Timer blinkTimer;
		private bool cursorBlinkOn;
		private object invokeLock;
		private UiDispatcher dispatcher;
		private IVerboseLoggerOwner loggerOwner;
		private RemoteResizeEventHandler remoteResize;
		private EventHandler<ScreenResizeEventArgs> screenResize;
		private EventHandler<CursorColorEventArgs> cursorColor;
		private ActionRequestEventHandler actionRequested;
		private EventHandler disconnected;
		private ErrorEventHandler processingError;
		private EventHandler<SelectionChangedEventArgs> selectionChanged;
		private EventHandler<ClipboardOperationEventArgs> pasting;
		private EventHandler<ClipboardOperationEventArgs> copying;
		private bool updatingScrollBar;
		/// <summary>
		/// Incremented on every focus loss. Each key handler saves it before calling the base
		/// handler and stops if it changed, so a keystroke that moved focus elsewhere is not also
		/// sent to the host.
		/// </summary>
		private int focusStamp;
		private bool altDown;
		private bool altGrDown;
		private bool shiftDown;
		private bool controlDown;
		/// <summary>
		/// Key code of the last KeyDown. A nonzero value tells OnKeyPress to send the typed
		/// character; zero means OnKeyDown already sent it or the key should produce nothing.
		/// </summary>
		private int keyCode;
		private TextSelectionMode selectionMode;
		/// <summary>
		/// Selection granularity derived from clickCount: 0, 1 and 2 for the first, second and
		/// third click of a multi-click. It is stored in a TabAlignment and passed through to
		/// screenBuffer.SetSelection.
		/// </summary>
		private TabAlignment selectionUnit;
		private bool selecting;
		private Point selectionStart;
		private TextSelectionMode activeSelectionMode;
		/// <summary>
		/// Set when a right click pastes. While it is set, GetMouseMode returns None, so no
		/// selection or mouse tracking starts; the matching right-button release in OnMouseUp
		/// clears it.
		/// </summary>
		private bool rightButtonPasted;
		private Timer selectionTimer;
		/// <summary>
		/// Most recent mouse move. selectionTimer_Tick replays it to keep extending the selection
		/// while the viewport auto-scrolls.
		/// </summary>
		private MouseEventArgs lastMouseEvent;
		/// <summary>
		/// Time and place of the previous left click, used to count double and triple clicks. The
		/// time is null after a drag or shift-extend so the next click starts a new count.
		/// </summary>
		private int? lastClickTime;
		private Point lastClickLocation;
		private int clickCount;
		/// <summary>
		/// Read without a lock by the DataProcessingMode getter and written under syncRoot by
		/// SetDataProcessingMode, hence volatile.
		/// </summary>
		private volatile bool automaticProcessing = true;
		private bool scrollBarEnabled = true;
		private bool mouseSelectionCopies = true;
		private bool mouseWheelEnabled = true;
		private bool userInputEnabled = true;
		private bool autoAdjustSize = true;
		private Cursor textCursor = Cursors.IBeam;
		private Cursor mouseCursor = Cursors.Arrow;

	    /// <summary>
		///  Initializes a new instance of the <see cref="TerminalControl"/> class.
		/// </summary>
		[SecuritySafeCritical]
		public TerminalControl() {
			syncRoot = new object();
			// The buffer starts at 80 columns by 25 rows with the default font and a renderer
			// created for this control. Every other component below is built on top of it.
			screenBuffer = new TerminalScreen2(TerminalRenderer.CreateForControl(this), null, this, 80, 25, AlsaVia.TerminalEmulation.TerminalFont.DefaultFont);
			channelHost = new ChannelHost();
			scripting = new Scripting(channelHost, this, screenBuffer);
			fileTransfers = new FileTransfers(this, channelHost, channelHost, channelHost);
			// terminalScreen combines the buffer with the receiver's terminal from scripting, so
			// both must exist before this line.
			terminalScreen = new TerminalScreen(screenBuffer, scripting.Receiver.Terminal);
			// Assigning through the Options setter pushes the options into scripting, channelHost,
			// screenBuffer and terminalScreen, so it has to come after all four are created.
			Options = new TerminalOptions();
			scrollBar = new VScrollBar();
			dispatcher = new UiDispatcher();
			invokeLock = new object();
			scrollbackReset = true;
			// BottomMargin times ScrollTop gives the grid's pixel width and Width times
			// ScrollBottom its pixel height, matching GetControlSize. For example, 80 columns of
			// 8-pixel cells give 640 pixels, and the control is widened by the scroll bar on top
			// of that.
			int pixelWidth = screenBuffer.BottomMargin * screenBuffer.ScrollTop;
			int pixelHeight = screenBuffer.Width * screenBuffer.ScrollBottom;
			Size = new Size(pixelWidth + scrollBar.Width, pixelHeight);
			// The scroll bar sits just right of the grid at full height and is anchored top,
			// bottom and right so it follows the control's right edge on resize.
			scrollBar.Bounds = new Rectangle(pixelWidth, 0, scrollBar.Width, pixelHeight);
			scrollBar.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right);
			scrollBar.ValueChanged += scrollBar_ValueChanged;
			// The bar is synchronised with the buffer's history before it is added, so it never
			// shows default range values.
			UpdateScrollBar();
			Controls.Add(scrollBar);
			if (NativeMethods.IsWindows) {
				// The empty region is only a target handle for GetUpdateRgn in WndProc; it stays
				// IntPtr.Zero on other platforms, where PaintCore falls back to the clip
				// rectangle.
				clipRegion = NativeMethods.CreateRectRgn(0, 0, 0, 0);
			}
			// With double buffering off, AllPaintingInWmPaint off and OnPaintBackground empty, all
			// drawing happens in PaintCore, which fills the non-cell area itself.
			DoubleBuffered = false;
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, false);
			UpdateStyles();
			BackColor = System.Drawing.Color.Magenta;
			// Chooses between textCursor and mouseCursor based on the buffer mode and shift state;
			// the scroll bar then gets its own fixed arrow cursor.
			UpdateCursor();
			scrollBar.Cursor = Cursors.Arrow;
			if (this.DesignMode) {
				terminalScreen.WriteLine("Hello world!");
			}
			// Created disabled. ScheduleResize, StartUpdateTimer and updateTimer_Tick switch it on
			// and off as pending work appears and drains.
			updateTimer = new Timer();
			updateTimer.Interval = 100;
			updateTimer.Tick += updateTimer_Tick;
			updateTimer.Enabled = false;
		}

		/// <summary>
		/// Shared identity transform passed to Region.GetRegionScans, so the scans come back in
		/// untransformed control coordinates.
		/// </summary>
		private static System.Drawing.Drawing2D.Matrix identityMatrix = new Matrix();

		internal IntPtr ClipRegionHandle {
            get {
                return clipRegion;
            }
        }

        /// <summary>
        /// Synchronously invokes a delegate on the UI thread, but only if invokeLock is free.
        /// StopAutomaticProcessing holds that lock while it stops the background receiver and, when
        /// on the UI thread, hands it dispatcher.ProcessPending. A blocking Invoke then could wait
        /// on a UI thread that is itself waiting, so the call is posted to the dispatcher instead.
        /// A disposed control ignores the call, and an ObjectDisposedException raised during Invoke
        /// is swallowed.
        /// </summary>
        private void InvokeOnUiThread(Delegate method, params object[] args) {
            if (IsDisposed)
            {
                return;
            }
            if (Monitor.TryEnter(invokeLock))
            {
                try
                {
                    try
                    {
                        Invoke(method, args);
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
                finally
                {
                    Monitor.Exit(invokeLock);
                }
            }
            else
            {
                dispatcher.Post(method, args);
            }
        }

        [Description("Occurs when the screen resize is requested by the server.")]
		public event RemoteResizeEventHandler RemoteResize {
            add
            {
                // Lock-free add: it combines the handler into a snapshot and publishes it with
                // CompareExchange, retrying if another thread changed the field meanwhile, so
                // concurrent subscriptions are never lost. The other event accessors in this class
                // follow the same pattern with Delegate.Combine or Delegate.Remove.
                RemoteResizeEventHandler remoteResizeEventHandler = remoteResize;
                RemoteResizeEventHandler remoteResizeEventHandler2;
                do
                {
                    remoteResizeEventHandler2 = remoteResizeEventHandler;
                    RemoteResizeEventHandler value2 = (RemoteResizeEventHandler)Delegate.Combine(remoteResizeEventHandler2, value);
                    remoteResizeEventHandler = Interlocked.CompareExchange(ref remoteResize, value2, remoteResizeEventHandler2);
                }
                while (remoteResizeEventHandler != remoteResizeEventHandler2);
            }
            remove
            {
                RemoteResizeEventHandler remoteResizeEventHandler = remoteResize;
                RemoteResizeEventHandler remoteResizeEventHandler2;
                do
                {
                    remoteResizeEventHandler2 = remoteResizeEventHandler;
                    RemoteResizeEventHandler value2 = (RemoteResizeEventHandler)Delegate.Remove(remoteResizeEventHandler2, value);
                    remoteResizeEventHandler = Interlocked.CompareExchange(ref remoteResize, value2, remoteResizeEventHandler2);
                }
                while (remoteResizeEventHandler != remoteResizeEventHandler2);
            }
        }

		/// <summary>
		///  Raises the <see cref="RemoteResize"/> event.
		/// </summary>
		/// <param name="e">   An <see cref="RemoteResizeEventArgs"/> that contains the event data. </param>
		protected virtual void OnRemoteResize(RemoteResizeEventArgs e)
        {
            // The field is copied to a local before the null test, so a concurrent unsubscribe
            // between the test and the call cannot cause a null invocation.
            RemoteResizeEventHandler remoteResizeEventHandler = remoteResize;
            if (remoteResizeEventHandler != null)
            {
                remoteResizeEventHandler(this, e);
            }
        }

        /// <summary>
        ///  Occurs when the screen is resized.
        /// </summary>
        [Description("Occurs when the screen is resized.")]
		public event EventHandler<ScreenResizeEventArgs> ScreenResize {
            add
            {
                EventHandler<ScreenResizeEventArgs> eventHandler = screenResize;
                EventHandler<ScreenResizeEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<ScreenResizeEventArgs> value2 = (EventHandler<ScreenResizeEventArgs>)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref screenResize, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler<ScreenResizeEventArgs> eventHandler = screenResize;
                EventHandler<ScreenResizeEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<ScreenResizeEventArgs> value2 = (EventHandler<ScreenResizeEventArgs>)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref screenResize, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

		/// <summary>
		///  Raises the <see cref="ScreenResize"/> event.
		/// </summary>
		/// <param name="e">   An <see cref="ScreenResizeEventArgs"/> instance that contains the event data. </param>
		protected virtual void OnScreenResize(ScreenResizeEventArgs e)
        {
            EventHandler<ScreenResizeEventArgs> eventHandler = screenResize;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        /// <summary>
        ///  Occurs when a cursor color needs to be determined.
        /// </summary>
        [Description("Occurs when a cursor color needs to be determined.")]
		public event EventHandler<CursorColorEventArgs> CursorColor {
            add
            {
                EventHandler<CursorColorEventArgs> eventHandler = cursorColor;
                EventHandler<CursorColorEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<CursorColorEventArgs> value2 = (EventHandler<CursorColorEventArgs>)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref cursorColor, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler<CursorColorEventArgs> eventHandler = cursorColor;
                EventHandler<CursorColorEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<CursorColorEventArgs> value2 = (EventHandler<CursorColorEventArgs>)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref cursorColor, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

		/// <summary>
		///  Raises the <see cref="CursorColor"/> event.
		/// </summary>
		/// <param name="e">   An <see cref="CursorColorEventArgs"/> instance that contains the event data. </param>
		protected virtual void OnCursorColor(CursorColorEventArgs e)
        {
            EventHandler<CursorColorEventArgs> eventHandler = cursorColor;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        /// <summary>
        /// Lets the CursorColor event decide the cursor's colours. Default colours are 10 on 0, or
        /// 11 on 0 when the incoming back colour is 3. With a handler attached, the handler's
        /// resulting ForeColor and BackColor replace the ref values. Without one, the defaults are
        /// substituted only while cursorBlinkOn is false; otherwise the inputs pass through. For
        /// example, back colour 5 with blinking off yields fore 0, back 10.
        /// </summary>
        void IActionHandler.ReadCursorPosition(ref int foreColor, ref int backColor)
        {
            int defaultForeColor;
            int defaultBackColor;
            if (backColor != 3)
            {
                defaultBackColor = 10;
                defaultForeColor = 0;
            }
            else
            {
                defaultBackColor = 11;
                defaultForeColor = 0;
            }
            EventHandler<CursorColorEventArgs> eventHandler = cursorColor;
            if (eventHandler != null)
            {
                CursorColorEventArgs cursorColorEventArgs = new CursorColorEventArgs(cursorBlinkOn, foreColor, backColor, defaultForeColor, defaultBackColor);
                eventHandler(this, cursorColorEventArgs);
                foreColor = cursorColorEventArgs.ForeColor;
                backColor = cursorColorEventArgs.BackColor;
                return;
            }
            if (!cursorBlinkOn)
            {
                foreColor = defaultForeColor;
                backColor = defaultBackColor;
            }
        }

        /// <summary>
        ///  Occurs when a specific client action is requested by the server. E.g ResizeScreen or MaximizeWindow.
        /// </summary>
        /// <remarks>
        ///  Consult RequestedAction enumeration for predefined actions.
        /// </remarks>
        [Description("Occurs when a specific client action is requested by the server.")]
		public event ActionRequestEventHandler ActionRequested {
            add
            {
                ActionRequestEventHandler actionRequestEventHandler = actionRequested;
                ActionRequestEventHandler actionRequestEventHandler2;
                do
                {
                    actionRequestEventHandler2 = actionRequestEventHandler;
                    ActionRequestEventHandler value2 = (ActionRequestEventHandler)Delegate.Combine(actionRequestEventHandler2, value);
                    actionRequestEventHandler = Interlocked.CompareExchange(ref actionRequested, value2, actionRequestEventHandler2);
                }
                while (actionRequestEventHandler != actionRequestEventHandler2);
            }
            remove
            {
                ActionRequestEventHandler actionRequestEventHandler = actionRequested;
                ActionRequestEventHandler actionRequestEventHandler2;
                do
                {
                    actionRequestEventHandler2 = actionRequestEventHandler;
                    ActionRequestEventHandler value2 = (ActionRequestEventHandler)Delegate.Remove(actionRequestEventHandler2, value);
                    actionRequestEventHandler = Interlocked.CompareExchange(ref actionRequested, value2, actionRequestEventHandler2);
                }
                while (actionRequestEventHandler != actionRequestEventHandler2);
            }
        }

		/// <summary>
		///  Raises the <see cref="ActionRequested"/> event.
		/// </summary>
		/// <param name="e">   An <see cref="ActionRequestEventArgs"/> that contains the event data. </param>
		protected virtual void OnActionRequested(ActionRequestEventArgs e)
        {
            ActionRequestEventHandler actionRequestEventHandler = actionRequested;
            if (actionRequestEventHandler != null)
            {
                actionRequestEventHandler(this, e);
            }
        }

        void IActionHandler.HandleAction(ActionRequestEventArgs e)
        {
            HandleActionRequest(e);
        }

        /// <summary>
        /// Marshals to the UI thread first, so handlers always run there. A ResizeScreen request
        /// raises RemoteResize with Number and Number2, and every request, ResizeScreen included,
        /// is then raised as ActionRequested.
        /// </summary>
        private void HandleActionRequest(ActionRequestEventArgs e)
        {
            RemoteResizeEventHandler remoteResizeEventHandler;
            if (InvokeRequired)
            {
                Action<ActionRequestEventArgs> action = new Action<ActionRequestEventArgs>(HandleActionRequest);
                object[] args = new object[1];
                args[0] = e;
                InvokeOnUiThread(action, args);
                return;
            }
            if (e.Action == RequestedAction.ResizeScreen)
            {
                remoteResizeEventHandler = remoteResize;
                if (remoteResizeEventHandler != null)
                {
                    OnRemoteResize(new RemoteResizeEventArgs(e.Number, e.Number2));
                }
            }
            OnActionRequested(e);
        }

        /// <summary>
        /// Called on display activity. When ScrollbackResetOnDisplayActivity is on and the viewport
        /// is scrolled away from offset 0, it returns to offset 0, the live screen.
        /// </summary>
        void IActionHandler.Reset()
        {
            if (ScrollbackResetOnDisplayActivity && screenBuffer.TopMargin != 0)
            {
                screenBuffer.ScrollViewport(0);
            }
        }

        /// <summary>
        ///  Occurs when the data are received from the server.
        /// </summary>
        [Description("Occurs when the data are received from the server.")]
		public event DataReceivedEventHandler DataReceived
		{
            // Subscriptions are stored on scripting rather than in a field here, so Scripting
            // raises this event directly.
            add
            {
                scripting.DataReceived += value;
            }
            remove
            {
                scripting.DataReceived -= value;
            }
		}

		/// <summary>
		///  Occurs when disconnected from the server.
		/// </summary>
		[Description("Occurs when disconnected from the server.")]
		public event EventHandler Disconnected {
            add
            {
                EventHandler current = disconnected;
                EventHandler eventHandler;
                do
                {
                    eventHandler = current;
                    EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler, value);
                    current = Interlocked.CompareExchange(ref disconnected, value2, eventHandler);
                }
                while (current != eventHandler);
            }
            remove
            {
                EventHandler current = disconnected;
                EventHandler eventHandler;
                do
                {
                    eventHandler = current;
                    EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler, value);
                    current = Interlocked.CompareExchange(ref disconnected, value2, eventHandler);
                }
                while (current != eventHandler);
            }
        }

		/// <summary>
		///  Raises the <see cref="Disconnected"/> event.
		/// </summary>
		/// <param name="e">   An <see cref="EventArgs"/> that contains the event data. </param>
		protected virtual void OnDisconnected(EventArgs e)
        {
            EventHandler handler = disconnected;
            if (handler != null)
            {
                handler(this, e);
            }
        }

		/// <summary>
		///  Occurs when an exception occurred while TerminaProcessingMode.Automatic was in progress.
		/// </summary>
		[Description("Occurs when an exception occurred while TerminaProcessingMode.Automatic was in progress.")]
		public event ErrorEventHandler ProcessingError {
            add
            {
                ErrorEventHandler errorEventHandler = processingError;
                ErrorEventHandler errorEventHandler2;
                do
                {
                    errorEventHandler2 = errorEventHandler;
                    ErrorEventHandler value2 = (ErrorEventHandler)Delegate.Combine(errorEventHandler2, value);
                    errorEventHandler = Interlocked.CompareExchange(ref processingError, value2, errorEventHandler2);
                }
                while (errorEventHandler != errorEventHandler2);
            }
            remove
            {
                ErrorEventHandler errorEventHandler = processingError;
                ErrorEventHandler errorEventHandler2;
                do
                {
                    errorEventHandler2 = errorEventHandler;
                    ErrorEventHandler value2 = (ErrorEventHandler)Delegate.Remove(errorEventHandler2, value);
                    errorEventHandler = Interlocked.CompareExchange(ref processingError, value2, errorEventHandler2);
                }
                while (errorEventHandler != errorEventHandler2);
            }
        }

		/// <summary>
		///  Raises the <see cref="ProcessingError"/> event.
		/// </summary>
		/// <param name="e">   An <see cref="ErrorEventArgs"/> instance that contains the event data. </param>
		protected virtual void OnProcessingError(ErrorEventArgs e)
        {
            ErrorEventHandler errorEventHandler = processingError;
            if (errorEventHandler != null)
            {
                errorEventHandler(this, e);
            }
        }

		/// <summary>
		///  Occurs when a selection is changed.
		/// </summary>
		[Description("Occurs when a selection is changed.")]
		public event EventHandler<SelectionChangedEventArgs> SelectionChanged {
            add
            {
                EventHandler<SelectionChangedEventArgs> eventHandler = selectionChanged;
                EventHandler<SelectionChangedEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<SelectionChangedEventArgs> value2 = (EventHandler<SelectionChangedEventArgs>)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref selectionChanged, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler<SelectionChangedEventArgs> eventHandler = selectionChanged;
                EventHandler<SelectionChangedEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<SelectionChangedEventArgs> value2 = (EventHandler<SelectionChangedEventArgs>)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref selectionChanged, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

		/// <summary>
		///  Raises the <see cref="SelectionChanged"/> event.
		/// </summary>
		/// <param name="e">   A <see cref="SelectionChangedEventArgs"/> that contains the event data. </param>
		protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            EventHandler<SelectionChangedEventArgs> eventHandler = selectionChanged;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        /// <summary>
        ///  Occurs when the content of Windows clipboard is about to be pasted into terminal.
        /// </summary>
        public event EventHandler<ClipboardOperationEventArgs> Pasting {
            add
            {
                EventHandler<ClipboardOperationEventArgs> eventHandler = pasting;
                EventHandler<ClipboardOperationEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<ClipboardOperationEventArgs> value2 = (EventHandler<ClipboardOperationEventArgs>)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref pasting, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler<ClipboardOperationEventArgs> eventHandler = pasting;
                EventHandler<ClipboardOperationEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<ClipboardOperationEventArgs> value2 = (EventHandler<ClipboardOperationEventArgs>)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref pasting, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        ///  Raises the <see cref="Pasting"/> event.
        /// </summary>
        /// <param name="e"> An <see cref="ClipboardOperationEventArgs"/> that contains the event data. </param>
        private void OnPasting(ClipboardOperationEventArgs e)
        {
            EventHandler<ClipboardOperationEventArgs> eventHandler = pasting;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        /// <summary>
        ///  Occurs when the content of Windows clipboard is about to be copied from the terminal.
        /// </summary>
        public event EventHandler<ClipboardOperationEventArgs> Copying {
            add
            {
                EventHandler<ClipboardOperationEventArgs> eventHandler = copying;
                EventHandler<ClipboardOperationEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<ClipboardOperationEventArgs> value2 = (EventHandler<ClipboardOperationEventArgs>)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref copying, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler<ClipboardOperationEventArgs> eventHandler = copying;
                EventHandler<ClipboardOperationEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<ClipboardOperationEventArgs> value2 = (EventHandler<ClipboardOperationEventArgs>)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref copying, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        ///  Raises the <see cref="Copying"/> event.
        /// </summary>
        /// <param name="e"> An <see cref="ClipboardOperationEventArgs"/> that contains the event data. </param>
        private void OnCopying(ClipboardOperationEventArgs e)
        {
            EventHandler<ClipboardOperationEventArgs> eventHandler = copying;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        /// <summary>
        ///  Gets or sets history buffer length (0..99999).
        /// </summary>
        [Description("Maximum history buffer length (0..99999).")]
		public int HistoryMaxLength {
            get
            {
                // Reads and writes the buffer's VisibleRows, which acts as the history capacity.
                return screenBuffer.VisibleRows;
            }
            set
            {
                // Negative values throw and values above 99999 are clamped; for example, 150000 is
                // stored as 99999.
                if (value < 0)
                {
                    throw ArgumentHelper.CreateOutOfRangeException("value", value, "Argument is out of range of valid values.");
                }
                if (value > 99999)
                {
                    value = 99999;
                }
                screenBuffer.VisibleRows = value;
            }
        }

        /// <summary>
        ///  Gets history buffer length (0..HistoryMaxLength).
        /// </summary>
        [Description("History buffer length (0..HistoryMaxLength).")]
		public int HistoryLength {
            get
            {
                // PageNumber serves as the current history length throughout this class, including
                // the scroll bar range and GetCellPosition.
                return screenBuffer.PageNumber;
            }
        }

		/// <summary>
		/// Decides how a mouse event is used. None, meaning no tracking, applies while a
		/// right-click paste or a selection drag is in progress, or when
		/// screenBuffer.AutoWrapEnabled is false. Otherwise shift selects MouseTrackingWithShift,
		/// which lets local selection happen, and no shift selects MouseTracking, which sends
		/// events to the host.
		/// </summary>
		private TerminalControl.MouseMode GetMouseMode()
		{
			if (rightButtonPasted || selecting)
			{
				return MouseMode.None;
			}
			if (!screenBuffer.AutoWrapEnabled)
			{
				return MouseMode.None;
			}
			if (shiftDown)
			{
				return MouseMode.MouseTrackingWithShift;
			}
			return MouseMode.MouseTracking;
		}

        /// <summary>
        /// Converts a user scroll into a viewport offset. The bar value counts from the oldest
        /// history row, and the offset counts back from the live screen. With 100 history rows,
        /// value 100 gives offset 0 and value 30 gives offset 70; the result is clamped to the
        /// range 0 to 100. The updatingScrollBar check ignores the ValueChanged events that
        /// UpdateScrollBar itself causes.
        /// </summary>
        private void scrollBar_ValueChanged(object sender, EventArgs e)
        {
            if (updatingScrollBar)
            {
                return;
            }
            bool lockTaken = false;
            object lockObject = screenBuffer.SyncRoot;
			try
			{
				Monitor.Enter(lockObject, ref lockTaken);
				int historyLength = screenBuffer.PageNumber;
				int position = Math.Min(Math.Max(0, historyLength - scrollBar.Value), screenBuffer.PageNumber);
				screenBuffer.ScrollViewport(position);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
        }

        /// <summary>
        /// Vertical scroll bar update.
        /// </summary>
        private void UpdateScrollBar()
		{
			bool lockTaken = false;
			object lockObject = screenBuffer.SyncRoot;
			int historyLength;
			int maximum;
			int value;
			try
			{
				Monitor.Enter(lockObject, ref lockTaken);
				// Cleared even when the bar is disabled, so updateTimer_Tick can stop the timer.
				scrollUpdatePending = false;
				if (!scrollBarEnabled)
				{
					return;
				}

				// Suppresses scrollBar_ValueChanged while the properties below are assigned;
				// otherwise setting Value would scroll the viewport back to its own position.
				updatingScrollBar = true;
				historyLength = screenBuffer.PageNumber;
				// Maximum is history plus rows minus 1 with LargeChange equal to rows, so the
				// highest reachable Value equals the history length. With 100 history rows and 25
				// screen rows: Maximum 124, LargeChange 25; offset 0 maps to Value 100 and offset
				// 100 to Value 0.
				maximum = historyLength + (screenBuffer.Width - 1);
				value = Math.Max(historyLength - screenBuffer.TopMargin, 0);
				scrollBar.Minimum = 0;
				scrollBar.Maximum = maximum;
				scrollMaximum = maximum;
				scrollBar.LargeChange = screenBuffer.Width;
				scrollBar.SmallChange = 1;
				scrollBar.Value = value;
				updatingScrollBar = false;
				// The timestamp feeds the 10 ms throttle in IActionHandler.Activate.
				lastScrollUpdate = Environment.TickCount;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
		}

        /// <summary>
        /// Validate scroll info(scroll bar)
        /// </summary>
        void IActionHandler.Activate()
		{
			// Refreshes the scroll bar after buffer changes, possibly from the receiving thread.
			// It computes the same Maximum and Value as UpdateScrollBar under the buffer lock. If
			// another refresh is already pending, it returns. If the last refresh was under 10 ms
			// ago, it starts updateTimer instead of updating now, so fast output refreshes the bar
			// at most once per timer tick. Either way it marshals onto the UI thread when needed.
			bool deferUpdate = false;
			int historyLength;
			int maximum;
			int value;
			int tickCount;
			int elapsed;
			bool lockTaken = false;
			object lockObject = screenBuffer.SyncRoot;
			try
			{
				Monitor.Enter(lockObject, ref lockTaken);
				if (!scrollBarEnabled)
				{
					return;
				}

				historyLength = screenBuffer.PageNumber;
				maximum = historyLength + (screenBuffer.Width - 1);
				value = Math.Max(historyLength - screenBuffer.TopMargin, 0);
				if (maximum > scrollMaximum || value < scrollMaximum)
				{
					tickCount = Environment.TickCount;
					elapsed = (lastScrollUpdate.HasValue ? (tickCount - lastScrollUpdate.Value) : int.MaxValue);
					if (scrollUpdatePending)
					{
						return;
					}

					// The elapsed >= 0 test keeps a negative difference from counting as recent,
					// so such a call updates immediately instead of deferring.
					if (elapsed >= 0 && elapsed < 10)
					{
						scrollUpdatePending = true;
						deferUpdate = true;
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
			if (InvokeRequired)
			{
				if (deferUpdate)
				{
					InvokeOnUiThread(new Action(StartUpdateTimer));
				}
				else
				{
					InvokeOnUiThread(new Action(UpdateScrollBar));
				}
			}
			else if (deferUpdate)
			{
				StartUpdateTimer();
			}
			else
			{
				UpdateScrollBar();
			}
		}

        /// <summary>
        /// Start a timer.
        /// </summary>
		private void StartUpdateTimer()
		{
			updateTimer.Enabled = true;
		}

        /// <summary>
        /// Set mouse cursor.
        /// </summary>
        void IActionHandler.Flush()
		{
			// Called from the terminal side when the buffer mode may have changed; reapplies the
			// mouse cursor on the UI thread.
			if (InvokeRequired)
			{
				InvokeOnUiThread(new Action(UpdateCursor));
			}
			else
			{
				UpdateCursor();
			}
		}
        /// <summary>
        /// Set mouse cursor.
        /// </summary>
        private void UpdateCursor()
		{
			// Uses mouseCursor while AutoWrapEnabled is set without shift, the same condition
			// under which GetMouseMode reports MouseTracking. Holding shift, or AutoWrapEnabled
			// being off, shows the text cursor.
			if (screenBuffer.AutoWrapEnabled && !shiftDown)
			{
				Cursor = mouseCursor;
			}
			else
			{
				Cursor = textCursor;
			}
		}

        [Description("Cursor to display in standard text mode.")]
		[Browsable(true)]
		public Cursor CursorText {
            get
            {
                return textCursor;
            }
            set
            {
                // Null falls back to Cursors.Default, and the displayed cursor updates at once.
                textCursor = value ?? Cursors.Default;
                UpdateCursor();
            }
        }

        [Browsable(true)]
		[Description("Cursor to display in mouse enabled mode.")]
		public Cursor CursorMouse {
            get
            {
                return mouseCursor;
            }
            set
            {
                mouseCursor = value ?? Cursors.Default;
                UpdateCursor();
            }
        }

        /// <summary>
        ///  Gets or sets current cursor for the control.
        /// </summary>
        /// <remarks>
        ///  Use CursorText and CursorMouse to set an initial cursor for keyboard and mouse.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override Cursor Cursor {
            get
            {
                return base.Cursor;
            }
            set
            {
                base.Cursor = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            DisposeCore(disposing);
        }

		/// <summary>
		/// base.Dispose runs first. The native region is deleted on both the dispose and finalizer
		/// paths, because it is a GDI handle outside the garbage collector. Managed timers, the
		/// brush, the buffer and the channel are released only when disposing is true.
		/// </summary>
		[SecuritySafeCritical]
		private void DisposeCore(bool disposing)
		{
			base.Dispose(disposing);
			if (clipRegion != IntPtr.Zero)
			{
				NativeMethods.DeleteObject(clipRegion);
				clipRegion = IntPtr.Zero;
			}
			if (disposing)
			{
				if (backgroundBrush != null)
				{
					backgroundBrush.Dispose();
				}
				updateTimer.Dispose();
				if (blinkTimer != null)
				{
					blinkTimer.Dispose();
				}
				windowHandle = IntPtr.Zero;
				screenBuffer.Release();
				// Detaches the channel so the connection is released along with the control.
				channelHost.Detach();
			}
		}

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }

        /// <summary>
        /// Probes the clipboard once when the control is created. The probe throws
        /// ThreadStateException off an STA thread and ExternalException when the clipboard is
        /// unavailable. Only a successful probe sets clipboardAvailable, which gates Shift+Insert
        /// and Ctrl+Insert handling, right-click paste and mouse selection.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            try
            {
                Clipboard.ContainsText();
                clipboardAvailable = true;
            }
            catch (ThreadStateException)
            {
            }
            catch (ExternalException)
            {
            }
        }

        /// <summary>
        /// On Windows it captures the pending update region before the base handler handles it, and
        /// it swallows message 20. Every other message, including message 15 after its region is
        /// captured, continues to base.WndProc.
        /// </summary>
        [SecuritySafeCritical]
        protected override void WndProc(ref Message m)
        {
            if (windowHandle == IntPtr.Zero)
            {
                windowHandle = Handle;
            }
            if (NativeMethods.IsWindows)
            {
                bool handled = true;
                switch (m.Msg)
                {
                    case 15:
                        if (NativeMethods.IsWindows)
                        {
                            // Only a return of 3 from GetUpdateRgn converts the native region into
                            // updateRegion. For any other result updateRegion becomes null, and
                            // PaintCore builds it from the paint clip rectangle instead.
                            if (3 == NativeMethods.GetUpdateRgn(windowHandle, clipRegion, false))
                            {
                                updateRegion = Region.FromHrgn(clipRegion);
                            }
                            else
                            {
                                updateRegion = null;
                            }
                        }
                        handled = false;
                        break;
                    case 20:
                        // Message 20 is answered with a zero result and never reaches the base
                        // handler, consistent with the empty OnPaintBackground.
                        break;
                    default:
                        handled = false;
                        break;
                }
                if (handled)
                {
                    m.Result = IntPtr.Zero;
                    return;
                }
            }
            base.WndProc(ref m);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            PaintCore(e);
        }

		/// <summary>
		/// Splits the update area into two parts. The part outside the cell grid is filled with the
		/// buffer's current colour. The part inside the grid is divided into horizontal scans, and
		/// PaintRegion redraws each one.
		/// </summary>
		[SecuritySafeCritical]
		private void PaintCore(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (updateRegion == null)
			{
				updateRegion = new Region(e.ClipRectangle);
			}
			// The grid occupies the rectangle from the origin sized LeftMargin by RightMargin;
			// anything outside it belongs to the fill area.
			Region screenRegion = new Region(new Rectangle(0, 0, screenBuffer.LeftMargin, screenBuffer.RightMargin));
			Region cellRegion = screenRegion.Clone();
			cellRegion.Intersect(updateRegion);
			updateRegion.Exclude(screenRegion);
			System.Drawing.Graphics graphics = e.Graphics;
			if (!updateRegion.IsEmpty(graphics))
			{
				Color backgroundColor = screenBuffer.CurrentColor;
				// Reuses the brush while the colour is unchanged and disposes the old one before
				// replacing it.
				if (backgroundBrush == null)
				{
					backgroundBrush = new SolidBrush(backgroundColor);
				}
				else if (backgroundBrush.Color != backgroundColor)
				{
					backgroundBrush.Dispose();
					backgroundBrush = new SolidBrush(backgroundColor);
				}
				e.Graphics.FillRegion(backgroundBrush, updateRegion);
			}
			if (cellRegion.IsEmpty(graphics))
			{
				return;
			}

			using (TerminalRenderer renderer = TerminalRenderer.CreateForGraphics(graphics, false))
			{
				RectangleF[] regionScans = cellRegion.GetRegionScans(TerminalControl.identityMatrix);
				// Cleared before drawing so the next paint builds a fresh update region.
				updateRegion.Dispose();
				updateRegion = null;
				foreach (RectangleF rectangleF in regionScans)
				{
					PaintRegion(renderer, (int)rectangleF.X, (int)rectangleF.Y, (int)rectangleF.Right, (int)rectangleF.Bottom);
				}
			}
		}

        /// <summary>
        /// Does nothing while user input is disabled. Text is read only if the clipboard holds ANSI
        /// or Unicode text. Pasting handlers may replace the text, or set it to null to cancel the
        /// paste; null text sends nothing.
        /// </summary>
        private void PasteFromClipboard()
        {
            if (!userInputEnabled)
            {
                return; 
            }
            string text = null;
            if (Clipboard.ContainsText(TextDataFormat.Text) || Clipboard.ContainsText(TextDataFormat.UnicodeText))
            {
                text = Clipboard.GetText();
            }
            ClipboardOperationEventArgs clipboardOperationEventArgs = new ClipboardOperationEventArgs(text);
            OnPasting(clipboardOperationEventArgs);
            text = clipboardOperationEventArgs.Text;
            if (text != null)
            {
                SendText(text);
            }
        }

        /// <summary>
        /// Claims every key and character as input, so Tab, arrows and similar keys reach OnKeyDown
        /// and OnKeyPress instead of moving focus between controls.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
		{
			return true;
		}

        protected override bool IsInputChar(char charCode)
		{
			return true;
		}

        protected override void OnKeyDown(KeyEventArgs e)
		{
			int stamp = focusStamp;
			base.OnKeyDown(e);
			// A handler in base.OnKeyDown moved focus away, so the key is not processed here.
			if (stamp != focusStamp)
			{
				return;
			}
			if (!userInputEnabled)
			{
				return;
			}
			if (e.Handled)
			{
				return;
			}
			if (e.Shift && !shiftDown)
			{
				shiftDown = true;
				UpdateCursor();
			}
			keyCode = (int)e.KeyCode;
			altDown = e.Alt;
			controlDown = e.Control;
			if (keyCode == 0)
			{
				// Fallback for an empty KeyCode: strips the modifier bits from KeyData to recover
				// the key.
				keyCode = (int)e.KeyData & ~(int)e.Modifiers;
			}
			bool handled = false;
			// Clipboard keys, which need no Alt and a working clipboard. Ctrl+Insert without shift
			// is consumed without sending anything, and Shift+Insert pastes.
			if (!altDown && e.KeyCode == Keys.Insert && clipboardAvailable)
			{
				if (controlDown)
				{
					if (!shiftDown)
					{
						handled = true;
					}
				}
				else if (shiftDown)
				{
					handled = true;
					PasteFromClipboard();
				}
			}
			if (!handled)
			{
				char c = '\uffff';
				// AltGr arrives as Ctrl+Alt on Windows, so both modifiers are ignored while AltGr
				// is down and AltGr characters come through OnKeyPress.
				bool alt = altDown && !altGrDown;
				bool control = controlDown && !altGrDown;
				switch (keyCode)
				{
					case 10:
					case 13:
						if (control || alt)
						{
							// Enter or line feed with Ctrl or Alt sends '\0' with the key code, so
							// the host side can tell the key from a plain Enter.
							c = '\0';
						}
						break;
					case 32:
						if (control)
						{
							c = '\0';
						}
						else if (alt)
						{
							c = ' ';
						}
						break;
					default:
						if (keyCode >= 65 && keyCode <= 90)
						{
							if (control)
							{
								// Letters 65 to 90, Keys.A to Keys.Z. With Ctrl,
								// KeyInputTranslator.ToControlChar converts the letter.
								c = KeyInputTranslator.ToControlChar((char)keyCode);
							}
							else if (alt)
							{
								// Alt alone lowercases by setting bit 5, so 'A' (65) | 32 = 97,
								// 'a'; with shift the uppercase code is kept.
								c = (char)(shiftDown ? keyCode : (keyCode | 32));
							}
						}
						else if (keyCode >= 48 && keyCode <= 57)
						{
							if (control)
							{
								c = KeyInputTranslator.ToControlChar((char)keyCode);
							}
							else if (alt)
							{
								// Alt+Shift on digits 48 to 57 picks the shifted symbol from
								// ShiftDigitSymbols at index keyCode - 48, which ranges from 0 to
								// 9.
								c = ((!shiftDown) ? ((char)keyCode) : KeyInputTranslator.ShiftDigitSymbols[keyCode - 48]);
							}
						}
						else if ((keyCode >= 33 && keyCode <= 47) || (keyCode >= 112 && keyCode <= 135))
						{
							// Keys 33 to 47 and function keys 112 to 135, F1 to F24, are sent as
							// '\0' with their key code.
							c = '\0';
						}
						else if (keyCode > 255)
						{
							// Key codes above 255 are zeroed, so OnKeyPress sends nothing for them
							// either.
							keyCode = 0;
						}
						break;
				}
				if (c != '\uffff')
				{
					SendChar(c);
					// Zeroing keyCode stops OnKeyPress from sending the same key a second time.
					keyCode = 0;
				}
			}
			// Marked handled even when nothing was sent, so the form does not process the key
			// further.
			e.Handled = true;
		}

        protected override void OnKeyPress(KeyPressEventArgs e)
		{
			int stamp = focusStamp;
			base.OnKeyPress(e);
			if (stamp != focusStamp)
			{
				return;
			}
			if (!userInputEnabled)
			{
				return;
			}
			if (e.Handled)
			{
				return;
			}
			// Sends the character only if OnKeyDown left a key code, that is, it did not send or
			// discard the key itself; the code is reset either way.
			if (keyCode != 0)
			{
				SendChar(e.KeyChar);
			}
			keyCode = 0;
			e.Handled = true;
		}

        protected override void OnKeyUp(KeyEventArgs e)
		{
			int stamp = focusStamp;
			base.OnKeyUp(e);
			if (stamp != focusStamp)
			{
				return;
			}
			if (e.Handled)
			{
				return;
			}
			// Releasing shift restores the mouse cursor. Alt and Ctrl state is taken from the
			// event, and AltGr ends when Alt is released.
			if (!e.Shift && shiftDown)
			{
				shiftDown = false;
				UpdateCursor();
			}
			altDown = e.Alt;
			controlDown = e.Control;
			if (!altDown)
			{
				altGrDown = false;
			}
			e.Handled = true;
		}

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // When message 256 arrives with WParam 18, bit 24 (16777216) of LParam decides whether
            // the press counts as AltGr, and altGrDown is set from it.
            if (msg.Msg == 256 && (int)msg.WParam == 18)
            {
                altGrDown = (((long)msg.LParam & 16777216L) != 0L); 
            }
            // An Alt-only combination, without Ctrl, goes straight to WndProc and is reported
            // handled, so the base class never treats it as a menu key.
            if (SuppressAltAsMenuKey && (keyData & (Keys.Control | Keys.Alt)) == Keys.Alt)
            {
                WndProc(ref msg);
                return true;
            }
            if (SuppressShortcutKeys)
            {
                // Returning false skips base.ProcessCmdKey, so form shortcuts do not fire and the
                // key continues as ordinary input to this control.
                return false;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Maps a mouse position to a cell. The column is x divided by ScrollTop and clamped to the
        /// screen columns. The row is y divided by ScrollBottom, clamped to the screen rows and
        /// shifted by the viewport offset, so rows in history become negative. Example: y 40 with
        /// 16-pixel cells gives row 2; at offset 5 the result is -3.
        /// </summary>
        private void GetCellPosition(MouseEventArgs e, out int column, out int row)
        {
            column = e.X / screenBuffer.ScrollTop;
            row = e.Y / screenBuffer.ScrollBottom;
            column = Math.Min(Math.Max(column, 0), screenBuffer.BottomMargin - 1);
            row = Math.Min(Math.Max(row, 0), screenBuffer.Width - 1) - screenBuffer.TopMargin;
        }

        /// <summary>
        ///  Raises the MouseDown event.
        /// </summary>
        /// <param name="e"> A  MouseEventArgs that contains  the event data. </param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (!Focused)
            {
                Focus();
            }
            if (selecting)
            {
                return;
            }
            // Only plain MouseTracking sends the press to the host; MouseTrackingWithShift and
            // None continue to local selection and paste handling.
            MouseMode mouseMode = GetMouseMode();
            if (mouseMode == MouseMode.MouseTracking)
            {
                SendMouse(e, ActionPhase.First);
                return;
            }
            if (clipboardAvailable)
            {
                int column;
                int row;
                GetCellPosition(e, out column, out row);
                Point point = new Point(column, row);
                TextSelectionMode textSelectionMode;
                // Ctrl inverts the configured mode: Ctrl with Standard gives Block, and Ctrl with
                // Block gives Standard.
                if (controlDown ^ (selectionMode == TextSelectionMode.Block))
                {
                    textSelectionMode = TextSelectionMode.Block;
                }
                else
                {
                    textSelectionMode = TextSelectionMode.Standard;
                }
                if (e.Button == MouseButtons.Left && !rightButtonPasted)
                {
                    // Shift+click extends an existing standard selection from its original start.
                    // It does not start a new drag, and it resets the click count.
                    if (mouseMode == MouseMode.None && shiftDown && textSelectionMode == TextSelectionMode.Standard)
                    {
                        if (screenBuffer.Selection == TextSelectionMode.Standard)
                        {
                            screenBuffer.SetSelection(selectionStart, point, TextSelectionMode.Standard, selectionUnit);
                            lastClickTime = null;
                            if (MouseSelectionCopiesToClipboard)
                            {
                                string selectedText = screenBuffer.GetSelectedText();
                                if (selectedText != null)
                                {
                                    CopyToClipboard(selectedText);
                                }
                            }
                            OnSelectionChanged(new SelectionChangedEventArgs());
                            return;
                        }
                    }
                    else
                    {
                        int tickCount = Environment.TickCount;
                        Point location = e.Location;
                        // The distance from the previous click is measured in cell widths. For
                        // example, moving 20 pixels with 8-pixel cells is 2.5, which exceeds 2 and
                        // restarts the count.
                        double distance = Math.Sqrt(Math.Pow(lastClickLocation.X - location.X, 2.0) + Math.Pow(lastClickLocation.Y - location.Y, 2.0)) / screenBuffer.ScrollTop;
                        // A click more than 500 ms after the previous one, or more than 2 cells
                        // away, starts a new count.
                        if (!lastClickTime.HasValue || tickCount - lastClickTime.Value > 500 || distance > 2.0)
                        {
                            clickCount = 0;
                        }
                        lastClickTime = tickCount;
                        lastClickLocation = location;
                        clickCount++;
                        // The text selected before the click is compared with the new selection,
                        // so SelectionChanged fires only when the click actually changed it.
                        string selectedText = screenBuffer.GetSelectedText();
                        selectionStart = point;
                        // Cycles through the three units: clicks 1, 2, 3 and 4 give 0, 1, 2 and 0.
                        selectionUnit = (TabAlignment)((clickCount - 1) % 3);
                        screenBuffer.SetSelection(selectionStart, selectionStart, activeSelectionMode, selectionUnit);
                        string selectedText2 = screenBuffer.GetSelectedText();
                        if (selectedText != selectedText2)
                        {
                            OnSelectionChanged(new SelectionChangedEventArgs());
                        }
                        selecting = true;
                        activeSelectionMode = textSelectionMode;
                        // During the drag a 50 ms timer auto-scrolls when the pointer leaves the
                        // control vertically; EndMouseSelection disposes it.
                        selectionTimer = new Timer();
                        selectionTimer.Interval = 50;
                        selectionTimer.Tick += selectionTimer_Tick;
                        selectionTimer.Enabled = true;
                        return;
                    }
                }
                else if (!mousePasteDisabled && e.Button == MouseButtons.Right && !selecting)
                {
                    PasteFromClipboard();
                    rightButtonPasted = true;
                }
            }
        }

        /// <summary>
        /// Auto-scroll while dragging. Above the control it moves one row further into history;
        /// below it, one row back toward the live screen. The selection is re-extended from the
        /// last mouse position only if the viewport actually moved.
        /// </summary>
        private void selectionTimer_Tick(object sender, EventArgs e)
        {
            int position = screenBuffer.TopMargin;
            if (lastMouseEvent.Y < 0)
            {
                screenBuffer.ScrollViewport(position + 1);
            }
            else if (lastMouseEvent.Y >= Height)
            {
                screenBuffer.ScrollViewport(position - 1);
            }
            if (position != screenBuffer.TopMargin)
            {
                OnMouseMove(lastMouseEvent);
            }
        }

        /// <summary>
        ///  Raises the MouseMove event.
        /// </summary>
        /// <param name="e"> A  MouseEventArgs that contains  the event data. </param>
		protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            lastMouseEvent = e;
            if (selecting)
            {
                // Dragging ends any multi-click sequence, so the next click counts as a first
                // click.
                lastClickTime = null;
                int column;
                int row;
                GetCellPosition(e, out column, out row);
                screenBuffer.SetSelection(selectionStart, new Point(column, row), activeSelectionMode, selectionUnit);
                return;
            }
            if (!rightButtonPasted && GetMouseMode() == MouseMode.MouseTracking)
            {
                // In MouseTracking mode, moves are reported to the host.
                SendMouse(e, ActionPhase.Third);
            }
        }

        /// <summary>
        ///  Raises the MouseUp event.
        /// </summary>
        /// <param name="e"> A  MouseEventArgs that contains  the event data. </param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (selecting)
            {
                // Only a left-button release ends a drag. It copies the selection if configured,
                // and raises SelectionChanged only when the end cell differs from the start cell.
                // Other buttons leave the drag running.
                if ((e.Button & MouseButtons.Left) != 0)
                {
                    if (MouseSelectionCopiesToClipboard)
                    {
                        string selectedText = screenBuffer.GetSelectedText();
                        if (selectedText != null)
                        {
                            CopyToClipboard(selectedText);
                        }
                    }
                    int column;
                    int row;
                    GetCellPosition(e, out column, out row);
                    if (selectionStart != new Point(column, row))
                    {
                        OnSelectionChanged(new SelectionChangedEventArgs());
                    }
                    EndMouseSelection();
                    return;
                }
            }
            else
            {
                // Consumes the right-button release that followed a right-click paste, so it is
                // not reported to the host.
                if (rightButtonPasted)
                {
                    rightButtonPasted = false;
                    return;
                }
                if (GetMouseMode() == MouseMode.MouseTracking)
                {
                    SendMouse(e, ActionPhase.Second);
                }
            }
        }

        /// <summary>
        /// Copying handlers may replace the text, or set it to null to skip the copy. If SetText
        /// fails with ExternalException, the fallback calls SetDataObject with data kept after
        /// exit, 3 retries and a 33 ms delay between tries. A second failure, or a
        /// ThreadStateException, is swallowed.
        /// </summary>
        private void CopyToClipboard(string text)
        {
            ClipboardOperationEventArgs clipboardOperationEventArgs = new ClipboardOperationEventArgs(text);
            OnCopying(clipboardOperationEventArgs);
            text = clipboardOperationEventArgs.Text;
            if (text == null)
            {
                return;
            }
            try
            {
                Clipboard.SetText(text, TextDataFormat.UnicodeText);
            }
            catch (ThreadStateException)
            {
            }
            catch (ExternalException)
            {
                try
                {
                    Clipboard.SetDataObject(text, true, 3, 33);
                }
                catch (ExternalException)
                {
                }
            }
        }

        /// <summary>
        /// Safe to call when no drag is active; it stops the auto-scroll timer and clears the drag
        /// flag.
        /// </summary>
        private void EndMouseSelection()
        {
            if (selecting)
            {
                selecting = false;
                selectionTimer.Dispose();
                selectionTimer = null;
            }
        }

        private void SendMouse(MouseEventArgs e, ActionPhase phase)
        {
            if (!userInputEnabled)
            {
                return;
            }
            int column;
            int row;
            GetCellPosition(e, out column, out row);
            // A press on a history row (negative row) is dropped. Moves and releases there are
            // clamped to row 0, so a drag that started on screen still ends with a valid position.
            if (row >= 0 || phase != ActionPhase.First)
            {
                if (row < 0)
                {
                    row = 0;
                }
                // MouseButtons.Left, Right and Middle sit at bits 20, 21 and 22, so shifting right
                // by 20 and masking with 7 gives 1, 2 and 4; Left alone becomes 1.
                CharacterSetFlags buttons = (CharacterSetFlags)((int)e.Button >> 20 & 7);
                SendMouseData(column, row, buttons, phase);
            }
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Incremented first so key handlers still in progress see the change. Any drag ends,
            // and the modifier flags are reset because their key-up events will not arrive while
            // focus is elsewhere.
            focusStamp++;
            base.OnLostFocus(e);
            EndMouseSelection();
            if (shiftDown)
            {
                shiftDown = false;
                UpdateCursor();
            }
            altDown = false;
            controlDown = false;
            altGrDown = false;
        }

        /// <summary>
        /// Scrolls rows back or forth.
        /// </summary>
        /// <param name="rows"> </param>
        public void Scroll(int rows)
        {
            // Positive rows move further into history and negative rows move toward the live
            // screen; the scroll bar is then resynchronised.
            screenBuffer.ScrollViewport(screenBuffer.TopMargin + rows);
            UpdateScrollBar();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (mouseWheelEnabled)
            {
                // Each 120 units of wheel delta is one row: 240 scrolls back two rows and -120
                // moves one row forward. Deltas under 120 truncate to zero.
                Scroll(e.Delta / 120);
            }
        }

        [SecuritySafeCritical]
        private void PaintRegion(TerminalRenderer renderer, int left, int top, int right, int bottom)
        {
            // Converts a pixel rectangle to the cells it touches, rounding the right and bottom
            // edges up. With 8-pixel cells, pixels 12 to 30 give column 1 and width (29 / 8) + 1 -
            // 1 = 3, so columns 1 to 3 are redrawn.
            int column = left / screenBuffer.ScrollTop;
            int row = top / screenBuffer.ScrollBottom;
            int width = (right - 1) / screenBuffer.ScrollTop + 1 - column;
            int height = (bottom - 1) / screenBuffer.ScrollBottom + 1 - row;
            screenBuffer.DrawCells(renderer, screenBuffer.Font, column, row, width, height);
        }

        /// <summary>
        /// Gets a Size object in rows and columns that can fit into current controls width and height. 
        /// </summary>
        /// <param name="columns">   </param>
        /// <param name="rows">   </param>
        private void GetFittingSize(out int columns, out int rows)
        {
            // Works out how many cells fit in the client area, subtracting the scroll bar width
            // when it is shown. Columns are clamped to 8 to 1024 and rows to 6 to 1024. Example:
            // width 657 with a 17-pixel bar and 8-pixel cells gives 80 columns.
            columns = Width;
            rows = Height;
            if (scrollBarEnabled)
            {
                columns -= scrollBar.Width;
            }
            columns /= screenBuffer.ScrollTop;
            rows /= screenBuffer.ScrollBottom;
            columns = Math.Min(Math.Max(columns, 8), 1024);
            rows = Math.Min(Math.Max(rows, 6), 1024);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Under Mono the renderer's CreateGraphics in the constructor already makes the
            // handle and raises a resize, before the screen buffer and scroll bar exist.
            if (screenBuffer != null && scrollBar != null)
                ScheduleResize();
        }

        /// <summary>
        /// Debounces resizing. If the fitting size differs from the buffer, the resize is scheduled
        /// 500 ms ahead and the timer started. Each further resize event pushes the deadline back,
        /// so only the final size is applied.
        /// </summary>
        private void ScheduleResize()
        {
            if (!autoAdjustSize)
            {
                return;
            }
            int columns;
            int rows;
            GetFittingSize(out columns, out rows);
            if (columns != screenBuffer.BottomMargin || rows != screenBuffer.Width)
            {
                resizeDueTime = Environment.TickCount + 500;
                resizePending = true;
                updateTimer.Enabled = true;
            }
        }

        private void ApplyPendingResize()
        {
            // Too early; resizePending stays true, so updateTimer keeps ticking until the deadline
            // passes.
            if (Environment.TickCount < resizeDueTime)
            {
                return;
            }
            resizePending = false;
            if (!autoAdjustSize)
            {
                return;
            }
            // The resize goes ahead only inside a Form that is not minimised, or when the root
            // control's type is named "WinFormsAdapter". A minimised form reports a tiny client
            // area, and resizing to it would shrink the terminal.
            Form form = TopLevelControl as Form;
            Control root;
            if (form == null)
            {
                root = GetRootControl();
                if (root == null || root.GetType().Name != "WinFormsAdapter")
                {
                    return;
                }
            }
            else if (form.WindowState == FormWindowState.Minimized)
            {
                return;
            }
            int columns;
            int rows;
            GetFittingSize(out columns, out rows);
            ResizeScreen(columns, rows);
        }

		/// <summary>
		/// Handles both pending jobs under the buffer lock, then keeps the timer running only while
		/// work remains. Exceptions, for example from ResizeScreen telling the channel, go to
		/// HandleError, which may rethrow them.
		/// </summary>
		private void updateTimer_Tick(object sender, EventArgs e)
		{
			bool lockTaken;
			object lockObject = null;
			try
			{
				lockTaken = false;
				try
				{
					Monitor.Enter(lockObject = screenBuffer.SyncRoot, ref lockTaken);
					if (resizePending)
					{
						ApplyPendingResize();
					}
					if (scrollUpdatePending)
					{
						UpdateScrollBar();
					}
					updateTimer.Enabled = (scrollUpdatePending || resizePending);
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(lockObject);
					}
				}
			}
			catch (Exception ex)
			{
				HandleError(ex);
			}
		}

        /// <summary>
        /// Takes effect only when the size really changes. The order is: resize the buffer,
        /// repaint, tell the channel the new columns and rows, then raise ScreenResize.
        /// </summary>
        private void ResizeScreen(int columns, int rows)
        {
            if (columns != screenBuffer.BottomMargin || rows != screenBuffer.Width)
            {
                screenBuffer.Resize(columns, rows);
                Refresh();
                channelHost.ResizeChannel(screenBuffer.BottomMargin, screenBuffer.Width);
                OnScreenResize(new ScreenResizeEventArgs());
            }
        }

        /// <summary>
        /// Walks Parent links to the outermost control; ApplyPendingResize uses it when there is no
        /// top-level Form.
        /// </summary>
        private Control GetRootControl()
        {
            Control control = this;
            while (control.Parent != null)
            {
                control = control.Parent;
            }
            return control;
        }
        
        /// <summary>
        /// Sends raw character data.
        /// </summary>
        /// <param name="c"></param>
        private void SendChar(char c)
		{
			// Sends a key only while scripting.IsRecording is true and
			// fileTransfers.IsCancelRequest returns true for it. The ConsoleKeyInfo carries the
			// current modifier flags, with Alt ignored under AltGr.
			if (!scripting.IsRecording)
			{
				return;
			}
			ConsoleKeyInfo keyInfo = new ConsoleKeyInfo(c, (ConsoleKey)keyCode, shiftDown, altDown && !altGrDown, controlDown);
			if (!fileTransfers.IsCancelRequest(keyInfo))
			{
				return;
			}

			try
			{
				scripting.Send(keyInfo);
			}
			catch (Exception ex)
			{
				// A TerminalException is ignored if, by the time it is caught, either condition
				// that allowed the send no longer holds. Every other exception goes to
				// HandleError.
				if (ex is TerminalException && (!scripting.IsRecording || !fileTransfers.IsCancelRequest(keyInfo)))
				{
					return;
				}
				HandleError(ex);
			}
		}

        /// <summary>
        /// Sends a text string.
        /// </summary>
        /// <param name="text"> </param>
        private void SendText(string text)
        {
            // Same gate and error handling as SendChar, without the file-transfer check; used for
            // clipboard pastes.
            if (!scripting.IsRecording)
            {
                return;
            }
            try
            {
                scripting.Send(text);
            }
            catch (Exception ex)
            {
                if (ex is TerminalException && !scripting.IsRecording)
                {
                    return;
                }
                HandleError(ex);
            }
        }

        /// <summary>
        /// Sends mouse data. 
        /// </summary>
        /// <param name="column">   </param>
        /// <param name="row">   </param>
        /// <param name="buttons">   </param>
        /// <param name="phase">   </param>
        private void SendMouseData(int column, int row, CharacterSetFlags buttons, ActionPhase phase)
        {
            if (!scripting.IsRecording)
            {
                return;
            }
            try
            {
                // The buffer's LineMode travels with the coordinates, buttons, phase and modifier
                // flags, and scripting formats the event from them.
                scripting.SendMouseEvent(column, row, screenBuffer.LineMode, buttons, phase, shiftDown, altDown, controlDown);
            }
            catch (Exception ex)
            {
                if (ex is TerminalException && !scripting.IsRecording)
                {
                    return;
                }
                HandleError(ex);
            }
        }
        
        /// <summary>
        /// Raises Disconnected, posted asynchronously with BeginInvoke when called off the UI
        /// thread, so the calling thread never waits for handlers. Unbind calls it after releasing
        /// syncRoot.
        /// </summary>
        void ILoggingTerminal.Activate()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(RaiseDisconnected));
                return;
            }
            RaiseDisconnected();
        }

        private void RaiseDisconnected()
        {
            OnDisconnected(EventArgs.Empty);
        }

        void ILoggingTerminal.LogException(Exception exception)
        {
            if (InvokeRequired)
            {
                // Queued with BeginInvoke rather than Invoke, so the calling thread does not wait,
                // and HandleError runs on the UI thread.
                Action<Exception> action = new Action<Exception>(HandleError);
                object[] args = new object[1];
                args[0] = exception;
                BeginInvoke(action, args);
                return;
            }
            HandleError(exception);
        }

        /// <summary>
        /// Raises ProcessingError first. If the channel reports state 0, or querying it throws, the
        /// channel is dropped and Disconnected raised. If no handler set Handled, the exception
        /// chain is searched for the first SocketException, and the original exception is rethrown
        /// unless that socket error has code 10054. Example: an IOException wrapping a
        /// SocketException with code 10054 is swallowed.
        /// </summary>
        private void HandleError(Exception exception)
        {
            if (exception == null)
            {
                return;
            }
            ErrorEventArgs errorEventArgs = new ErrorEventArgs(exception);
            OnProcessingError(errorEventArgs);
            bool channelLost = false;
            try
            {
                ShellChannel shellChannel = channelHost.Channel;
                if (shellChannel != null && shellChannel.GetConnectionState() == 0)
                {
                    channelLost = true;
                }
            }
            catch
            {
                channelLost = true;
            }
            if (channelLost)
            {
                channelHost.SetChannel(null);
                RaiseDisconnected();
            }
            if (!errorEventArgs.Handled)
            {
                Exception current = exception;
                SocketException socketException;
                while (true)
                {
                    socketException = (current as SocketException);
                    current = current.InnerException;
                    if (current == null || socketException != null)
                    {
                        break;
                    }
                }
                if (socketException == null || socketException.ErrorCode != 10054)
                {
                    throw exception;
                }
            }
        }

        /// <summary>
        ///  Validates whether control was disposed, if so, it throws ObjectDisposedException.
        /// </summary>
        private void CheckDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("TerminalControl");
            }
        }

        /// <summary>
        ///  Gets or sets a value that determines whether mouse wheel scrolling is enabled or disabled.
        /// </summary>
        /// <value>
        ///  <b>true</b> if mouse wheels are enabled; otherwise, <b>false</b>.
        /// </value>
        [Description("Determines whether mouse wheel scrolling is enabled or disabled.")]
		[Browsable(true)]
		[DefaultValue(true)]
		public bool EnableMouseWheel {
            get
            {
                return mouseWheelEnabled;
            }
            set
            {
                mouseWheelEnabled = value;
            }
        }

        /// <summary>
        /// If set to <b>true</b>, key-presses which are shortcut keys of the application (e.g. CTRL+O activates a menu item) are suppressed (not processed).
        /// </summary>
        /// <remarks>
        ///  This way you can disable some common key commands in the control.
        /// </remarks>
        [Description("Determines how to handle keystrokes which are registered shortcut keys of the application (e.g. CTRL+O can activate a menu item).")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool SuppressShortcutKeys {
            get
            {
                return suppressShortcutKeys;
            }
            set
            {
                suppressShortcutKeys = value;
            }
        }

        /// <summary>
        /// If set to <b>true</b>, ALT key will be suppressed and will not activate main form menus.
        /// </summary>
        /// <remarks>
        ///   Form KeyPreview property should be enabled in order for this to work.
        /// </remarks>
        [Description("Determines how to handle the ALT key (typically ALT activates Menu).")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool SuppressAltAsMenuKey {
            get
            {
                return suppressAltAsMenuKey;
            }
            set
            {
                suppressAltAsMenuKey = value;
            }
        }

        /// <summary>
        /// If set to  <b>false</b>, user will not be able to use his/her keyboard. Use this property to display read-only sessions (two or more clients can connect to the same telnet host).
        /// </summary>
        [DefaultValue(true)]
        [Browsable(true)]
        [Description("Enables or disables user input.")]
        public bool UserInputEnabled {
            get
            {
                return userInputEnabled;
            }
            set
            {
                userInputEnabled = value;
            }
        }

        /// <summary>
        /// Disables or enables automatic terminal size adjustments.
        /// </summary>
        [DefaultValue(true)]
        [Browsable(true)]
        [Description("Enables or disables automatic terminal size adjustments.")]
        public bool AutoAdjustTerminalSize {
            get
            {
                return autoAdjustSize;
            }
            set
            {
                autoAdjustSize = value;
            }
        }

        /// <summary>
        ///  Gets or sets a value indicating whether the vertical scroll bar is shown or hidden.
        /// </summary>
        [DefaultValue(true)]
        [Browsable(true)]
        [Description("Enables or disables scroll bar.")]
        public bool ScrollBarEnabled {
            get
            {
                return scrollBarEnabled;
            }
            set
            {
                // Acts only on an actual change. Hiding leaves the bar's values as they are;
                // showing it again calls UpdateScrollBar, because updates are skipped while it is
                // disabled.
                if (scrollBarEnabled)
                {
                    if (value)
                    {
                        return;
                    }
                    ScrollBar bar = scrollBar;
                    scrollBarEnabled = false;
                    bar.Visible = false;
                    return;
                }
                else
                {
                    if (!value)
                    {
                        return;
                    }
                    ScrollBar bar2 = scrollBar;
                    scrollBarEnabled = true;
                    bar2.Visible = true;
                    UpdateScrollBar();
                    return;
                }
            }
        }

        /// <summary>
        /// If set to <b>true</b>, screen history is reset on display activity (when receiving any data).
        /// </summary>
        [DefaultValue(true)]
        [Browsable(true)]
        [Description("Enables or disables scrollback reset on display activity (when received any data).")]
        public bool ScrollbackResetOnDisplayActivity {
            get
            {
                return scrollbackReset;
            }
            set
            {
                scrollbackReset = value;
            }
        }

        /// <summary>
        /// When set to <b>true</b>, the terminal can be pasted by pressing a right mouse button.
        /// </summary>
        [DefaultValue(true)]
        [Browsable(true)]
        [Description("Enables or disables right-mouse-button paste functionality.")]
        public bool MousePasteEnabled {
            // Stored inverted, so the field's default false corresponds to paste being enabled.
            get
            {
                return !mousePasteDisabled;
            }
            set
            {
                mousePasteDisabled = !value;
            }
        }

        /// <summary>
        ///  Gets a value whether to copy selected text into clipboard automatically or not.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets a value whether to copy selected text into clipboard automatically or not.")]
        public bool MouseSelectionCopiesToClipboard {
            get
            {
                return mouseSelectionCopies;
            }
            set
            {
                mouseSelectionCopies = value;
            }
        }

        /// <summary>
        /// Gets or sets text selection mode. ALT+drag overrides the default for a copy operation.
        /// </summary>
        [Browsable(true)]
        [Description("Gets or sets text selection mode.")]
        [DefaultValue(TextSelectionMode.Standard)]
		public TextSelectionMode SelectionMode {
            get
            {
                return selectionMode;
            }
            set
            {
                selectionMode = value;
            }
        }

        [DefaultValue(0)]
        [Description("Gets or sets text cursor blinking interval.")]       
        [Browsable(true)]
        public int CursorBlinkingInterval {
            // Reports 0 whenever the blink timer is missing or stopped, whatever interval it last
            // had.
            get
            {
                bool lockTaken = false;
                object lockObject = syncRoot;
                try
                {
                    Monitor.Enter(lockObject, ref lockTaken);
                    if (blinkTimer != null && blinkTimer.Enabled)
                    {
                        return blinkTimer.Interval;
                    }
                    return 0;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(lockObject);
                    }
                }
            }
            set
            {
                bool lockTaken = false;
                object lockObject = syncRoot;
                try
                {
                    Monitor.Enter(lockObject, ref lockTaken);
                    // Intervals under 100 ms turn blinking off and leave cursorBlinkOn false, so
                    // ReadCursorPosition keeps substituting its default colours. Larger values
                    // create the timer once, then update its interval and start it if needed.
                    if (value < 100)
                    {
                        cursorBlinkOn = false;
                        if (blinkTimer != null && blinkTimer.Enabled)
                        {
                            blinkTimer.Stop();
                        }
                    }
                    else
                    {
                        if (blinkTimer == null)
                        {
                            blinkTimer = new Timer();
                            blinkTimer.Tick += blinkTimer_Tick;
                        }
                        blinkTimer.Interval = value;
                        if (!blinkTimer.Enabled)
                        {
                            blinkTimer.Start();
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(lockObject);
                    }
                }
            }
        }

        /// <summary>
        /// Each tick flips the blink phase and invalidates only the cursor cell, not the whole
        /// screen.
        /// </summary>
        private void blinkTimer_Tick(object sender, EventArgs e)
        {
            cursorBlinkOn = !cursorBlinkOn;
            screenBuffer.InvalidateCursor();
        }

        /// <summary>
        /// Gets the size of a terminal cell (in pixels).
        /// </summary>
        [Browsable(false)]
        public Size CellSize {
            get
            {
                // ScrollTop and ScrollBottom are the per-cell pixel width and height used in all
                // pixel-to-cell conversions here.
                return new Size(screenBuffer.ScrollTop, screenBuffer.ScrollBottom);
            }
        }

        /// <summary>
        /// Get the screen object.
        /// </summary>
        [Browsable(false)]
        public TerminalScreen Screen {
            get
            {
                return terminalScreen;
            }
        }

        public Scripting Scripting {
            get
            {
                return scripting;
            }
        }

        public FileTransfers Transfers {
            get
            {
                return fileTransfers;
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="TerminalFont"/> object, which will be used to display characters.
        /// </summary>
        [Browsable(false)]
        public TerminalFont TerminalFont {
            get
            {
                return screenBuffer.Font;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                CheckDisposed();
                // Records whether the new font has the same cell dimensions, since only a size
                // change can alter the fitting grid.
                bool sameSize = screenBuffer.Font.Width == value.Width && screenBuffer.Font.Height == value.Height;
                screenBuffer.Font = value;
                resizePending = true;
                resizeDueTime = Environment.TickCount;
                // Resize due now and ticked immediately, so the grid refits to the new cell size
                // at once instead of after the debounce.
                updateTimer_Tick(this, EventArgs.Empty);
                // A refit that changes the grid already refreshes in ResizeScreen. A same-size
                // font, or disabled auto-adjust, needs this explicit refresh to redraw glyphs.
                if (!autoAdjustSize || sameSize)
                {
                    Refresh();
                }
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string Text {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        [Browsable(true)]
        public override Font Font {
            get
            {
                return screenBuffer.Font.PrimaryFont;
            }
            set
            {
                // Null restores the default terminal font; any other font is wrapped in a new
                // TerminalFont and applied through the TerminalFont setter, including its resize
                // logic.
                if (value == null)
                {
                    TerminalFont = AlsaVia.TerminalEmulation.TerminalFont.DefaultFont;
                }
                else
                {
                    TerminalFont = new TerminalFont(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="TerminalPalette" /> object which will be used by the control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TerminalPalette Palette {
            get
            {
                return screenBuffer.Palette;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                CheckDisposed();
                screenBuffer.Palette = value;
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="TerminalOptions"/> object.
        /// </summary>
        [Description("Gets or sets terminal options.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TerminalOptions Options {
            get
            {
                return options;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                CheckDisposed();
                // Assigning the current instance again does nothing. Otherwise the object from
                // GetWritableCopy is stored, so the getter returns that object rather than the one
                // passed in, and the same object is passed to all four components.
                if (value == options)
                {
                    return;
                }

                options = value.GetWritableCopy();
                scripting.SetOptions(options);
                channelHost.ApplyOptions(options);
                screenBuffer.ApplyOptions(options);
                terminalScreen.ApplyOptions(options);
            }
        }

        [Browsable(false)]
        public TextWriter Recorder {
            get
            {
                return recorder;
            }
            set
            {
                recorder = value;
                // The writer is also given to scripting as trace output; null is passed on as
                // well.
                scripting.SetTraceOutput(value);
            }
        }

        internal void SetScreen(IScreen screen)
        {
            // Sized to the current columns and rows before it is attached, so the new screen
            // matches the buffer.
            screen.Resize(screenBuffer.BottomMargin, screenBuffer.Width);
            screenBuffer.Screen = screen;
        }

        public void SetScreenSize(int columns, int rows)
        {
            // Accepts 1 to 1023 in each dimension and resizes the control to fit exactly. With
            // auto-adjust on, the resize is applied immediately through the timer path from the
            // new control size; otherwise ResizeScreen is called with the exact values.
            if (columns > 0 && columns < 1024)
            {
                if (rows > 0 && rows < 1024)
                {
                    CheckDisposed();
                    Size = GetControlSize(columns, rows);
                    if (autoAdjustSize)
                    {
                        resizePending = true;
                        resizeDueTime = Environment.TickCount;
                        updateTimer_Tick(this, EventArgs.Empty);
                        return;
                    }
                }
                else
                {
                    throw ArgumentHelper.CreateOutOfRangeException("rows", rows, "Argument is out of range of valid values.");
                }
            }
            else
            {
                throw ArgumentHelper.CreateOutOfRangeException("columns", columns, "Argument is out of range of valid values.");
            }
            ResizeScreen(columns, rows);
        }

        public Size GetControlSize(int columns, int rows)
        {
            CheckDisposed();
            // Inverse of GetFittingSize: 80 columns by 25 rows with 8 by 16 cells and a 17-pixel
            // bar give 657 by 400.
            int width = columns * screenBuffer.ScrollTop;
            int height = rows * screenBuffer.ScrollBottom;
            if (scrollBarEnabled)
            {
                width += scrollBar.Width;
            }
            return new Size(width, height);
        }

        IVerboseLoggerOwner ILoggingTerminal.LoggerOwner
        {
            get
            {
                return loggerOwner;
            }
        }

        void ILoggingTerminal.WriteLogBytes(LogLevel level, string category, string message, byte[] data, int offset, int count)
        {
            IVerboseLoggerOwner verboseLoggerOwner = loggerOwner;
            IVerboseLogger verboseLogger = null;
            if (verboseLoggerOwner != null)
            {
                verboseLogger = verboseLoggerOwner.LogWriter;
            }
            // Writes only when a logger is available from the bound factory and its Level does not
            // exceed the message level.
            if (verboseLogger != null && verboseLogger.Level <= level)
            {
                verboseLogger.Write(level, GetType(), 0, category, message, data, offset, count);
            }
        }

        void ILoggingTerminal.WriteLogFormat(LogLevel level, string category, string format, params object[] args)
        {
            IVerboseLoggerOwner verboseLoggerOwner = loggerOwner;
            IVerboseLogger verboseLogger = null;
            if (verboseLoggerOwner != null)
            {
                verboseLogger = verboseLoggerOwner.LogWriter;
            }
            if (verboseLogger != null && verboseLogger.Level <= level)
            {
                string message;
                // The format string is applied only when arguments are given, so literal braces in
                // an argument-free message are safe.
                if (args != null && args.Length > 0)
                {
                    message = string.Format(format, args);
                }
                else
                {
                    message = format;
                }
                verboseLogger.Write(level, GetType(), 0, category, message);
            }
        }

        /// <summary>
        /// Bind to a communication channel such as SSH, Telnet and others.
        /// </summary>
        /// <param name="factory"> A communication channel factory. </param>
        [AsyncPattern(BothStyles = true)]
        public void Bind(IShellChannelFactory factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }
            CheckDisposed();
            // Checked before any work so a synchronous caller gets the error directly. BindCore
            // checks again under syncRoot because the asynchronous path reaches it too.
            if (channelHost.IsBound)
            {
                throw new TerminalException(TerminalExceptionStatus.OperationFailure, "The terminal is already bound to a channel.");
            }
            BindCore(factory);
        }

        private void BindCore(IShellChannelFactory factory)
        {
            bool lockTaken = false;
            object lockObject = syncRoot;
            try
            {
                Monitor.Enter(lockObject, ref lockTaken);
                CheckDisposed();
                if (channelHost.IsBound)
                {
                    throw new TerminalException(TerminalExceptionStatus.OperationFailure, "The terminal is already bound to a channel.");
                }

                // The channel is created at the buffer's current columns and rows. The factory
                // doubles as the logger owner when it implements IVerboseLoggerOwner, and
                // receiving starts at once in automatic mode.
                ShellChannel shellChannel = factory.CreateShellChannel(options, screenBuffer.BottomMargin, screenBuffer.Width);
                channelHost.SetChannel(shellChannel);
                loggerOwner = (factory as IVerboseLoggerOwner);
                if (automaticProcessing)
                {
                    scripting.StartBackgroundReceiving();
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Unbinds the terminal from its communication channel.
        /// </summary>
        public void Unbind()
		{
			// Stops background receiving before detaching, so no receive is left on a detached
			// channel. Disconnected is raised only if a channel was actually bound, and only after
			// the lock is released.
			bool unbound = false;
			bool lockTaken = false;
			object lockObject = syncRoot;
			try
			{
				Monitor.Enter(lockObject, ref lockTaken);
				CheckDisposed();
				if (channelHost.IsBound)
				{
					if (automaticProcessing)
					{
						StopAutomaticProcessing();
					}
					channelHost.Detach();
					unbound = true;
					loggerOwner = null;
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
			if (unbound)
			{
				((ILoggingTerminal)this).Activate();
			}
		}

        /// <summary>
        /// Gets the current processing mode. 
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Obsolete("This property is obsolete. Use DataProcessingMode instead.", false)]
        public TerminaProcessingMode ProcessingMode {
            get
            {
                // Casts between the two enums, so their numeric values must stay aligned.
                return (TerminaProcessingMode)DataProcessingMode;
            }
        }

        /// <summary>
        /// Sets a data processing mode (automatic or manual).
        /// </summary>
        /// <param name="mode"> Which processing mode to use. </param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This method is obsolete. Use SetDataProcessingMode instead.", false)]
        [Browsable(false)]
        public void SetProcessingMode(TerminaProcessingMode mode)
        {
            SetDataProcessingMode((DataProcessingMode)mode);
        }

        /// <summary>
        ///  Gets the current processing mode.
        /// </summary>
        [Browsable(false)]
        public DataProcessingMode DataProcessingMode {
            get
            {
                if (!automaticProcessing)
                {
                    return AlsaVia.TerminalEmulation.DataProcessingMode.None;
                }
                return AlsaVia.TerminalEmulation.DataProcessingMode.Automatic;
            }
        }

        /// <summary>
        /// Sets processing mode as automatic or manual.
        /// </summary>
        /// <param name="mode"> Which processing mode to use. </param>
        public void SetDataProcessingMode(DataProcessingMode mode)
        {
            bool lockTaken = false;
            object lockObject = syncRoot;
			bool automatic;
			try
			{
				Monitor.Enter(lockObject, ref lockTaken);
				// Any mode other than Automatic counts as manual. A change takes effect at once if
				// a channel is bound; otherwise the next BindCore applies it.
				automatic = (mode == AlsaVia.TerminalEmulation.DataProcessingMode.Automatic);
				if (automaticProcessing != automatic)
				{
					automaticProcessing = automatic;
					if (channelHost.IsBound)
					{
						if (automaticProcessing)
						{
							scripting.StartBackgroundReceiving();
						}
						else
						{
							StopAutomaticProcessing();
						}
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
        }

        /// <summary>
        /// Holds invokeLock while stopping, which diverts InvokeOnUiThread calls to the dispatcher.
        /// On the UI thread, scripting receives dispatcher.ProcessPending so it can run that queued
        /// work; off the UI thread it receives null.
        /// </summary>
        private void StopAutomaticProcessing()
        {
            Action action;
            bool lockTaken = false;
            object lockObject = invokeLock;
            try
            {
                Monitor.Enter(lockObject, ref lockTaken);
                action = null;
                if (!InvokeRequired)
                {
                    action = new Action(dispatcher.ProcessPending);
                }
                scripting.StopBackgroundReceiving(action);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Blocks execution flow until a specific response is recieved from a remote host.
        /// </summary>
        /// <param name="response"> Response in text format.  </param>
        /// <param name="maximumWaitTime"> Maximum time the method should wait for a response in milliseconds. </param>
        /// <returns> <b>true</b> if the response arrived in time, otherwise <b>false</b>. </returns>
        /// <remarks>
        ///   This method will block only current thread execution flow. Other windows and threads will not be affected.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Expect is deprecated, please use Scripting.WaitFor with ScriptEvents.FromString instead.", false)]
        [Browsable(false)]
        public bool Expect(string response, int maximumWaitTime)
        {
            if (response == null)
            {
                throw new ArgumentNullException("response", "String cannot be null.");
            }
            if (response.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "response");
            }
            CheckDisposed();
            if (!channelHost.IsBound)
            {
                return false;
            }
            if (maximumWaitTime < 0)
            {
                maximumWaitTime = 0;
            }
            // One deadline covers all polls, so repeated partial reads cannot extend the wait past
            // maximumWaitTime. It returns false on the first poll that yields no data, and true as
            // soon as the processed text ends with the response.
            int deadline = Environment.TickCount + maximumWaitTime;
            for (; ; )
            {
                int milliseconds = deadline - Environment.TickCount;
                int received = scripting.PollReceive(milliseconds);
                if (received <= 0)
                {
                    return false;
                }
                scripting.Process();
                string text = scripting.ReceivedText;
                if (text.EndsWith(response))
                {
                    return true;
                }
            }
        }

        /// <summary>
        ///  Processes pending data non-blocking (returns immediately) and returns terminal state.
        /// </summary>
        /// <returns>Terminal state.</returns>
        [Obsolete("Process is deprecated, please use Scripting.Process instead.", false)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TerminalState Process()
        {
            return Process(0);
        }

        /// <summary>
        /// Processes pending data and returns terminal state if data are available or within maximum wait time otherwise.
        /// </summary>
        /// <param name="maximumWaitTime"> Maximum number of milliseconds this method may wait until data become available. </param>
        /// <returns> Terminal state.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Process is deprecated, please use Scripting.Process instead.", false)]
        [Browsable(false)]
        public TerminalState Process(int maximumWaitTime)
        {
            CheckDisposed();
            if (!channelHost.IsBound)
            {
                return TerminalState.Disconnected;
            }
            return scripting.Process(maximumWaitTime);
        }

        /// <summary>
        /// Processes pending data and returns terminal state if data are available or within maximum wait time otherwise.
        /// </summary>
        /// <param name="maximumWaitTime"> Maximum number of time to process data. </param>
        /// <returns> Terminal state. </returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Obsolete("Process is deprecated, please use Scripting.Process instead.", false)]
        public TerminalState Process(TimeSpan maximumWaitTime)
        {
            // Converts to whole milliseconds clamped to the range 0 to 3600000, one hour; for
            // example 90 seconds becomes 90000, and negative spans become 0.
            double totalMilliseconds = maximumWaitTime.TotalMilliseconds;
            int milliseconds;
            if (totalMilliseconds >= 3600000.0)
            {
                milliseconds = 3600000;
            }
            else if (totalMilliseconds <= 0.0)
            {
                milliseconds = 0;
            }
            else
            {
                milliseconds = (int)totalMilliseconds;
            }
            return Process(milliseconds);
        }

        /// <summary>
        /// Sends a key info to remote host.
        /// </summary>
        /// <param name="key">   A key object. </param>
        [Obsolete("SendToServer is deprecated, please use Scripting.Send instead.", false)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendToServer(ConsoleKeyInfo key)
        {
            CheckDisposed();
            scripting.Send(key);
        }

        /// <summary>
        /// Sends a function key to remote host.
        /// </summary>
        /// <param name="key"> A function key. </param>
		[Obsolete("SendToServer is deprecated, please use Scripting.Send instead.", false)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SendToServer(FunctionKey key)
		{
			CheckDisposed();
			scripting.Send(key);
		}

        /// <summary>
        /// Sends the specified function key and modifier flags to the remote host.
        /// </summary>
        /// <param name="key"> A function key. </param>
        /// <param name="modifiers"> One or more flags that indicate which combination of CTRL, ALT  and  SHIFT keys is pressed in combination with the function key. </param>
        [Browsable(false)]
        [Obsolete("SendToServer is deprecated, please use Scripting.Send instead.", false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendToServer(FunctionKey key, ConsoleModifiers modifiers)
        {
            CheckDisposed();
            scripting.Send(key, modifiers);
        }

        /// <summary>
        /// Sends a string to remote host.
        /// </summary>
        /// <param name="text">   A text string to send. <see cref="TerminalOptions.UseControlKeys"/>     </param>
        [Obsolete("SendToServer is deprecated, please use Scripting.Send instead.", false)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendToServer(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            CheckDisposed();
            scripting.Send(text);
        }

        /// <summary>
        /// Sends binary data to remote host.
        /// </summary>
        /// <param name="count"> Number of bytes to send. </param>
        [Browsable(false)]
        [Obsolete("SendToServer is deprecated, please use Scripting.SendData instead.", false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SendToServer(byte[] data, int offset, int count)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            // Range check after individual checks: offset 8 and count 5 on a 10-byte array fail
            // because 13 > 10.
            if (offset + count > data.Length)
            {
                throw new ArgumentException("The sum of offset and count is larger than the buffer length.");
            }
            CheckDisposed();
            scripting.SendData(data, offset, count);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Obsolete("SendBreak is deprecated, please use Scripting.SendBreak instead.", false)]
        public void SendBreak(int breakLength)
        {
            CheckDisposed();
            scripting.SendBreak(breakLength);
        }

        /// <summary>
        /// Saves buffered text to a stream.
        /// </summary>
        /// <param name="output">   A stream to save output text to. </param>
        /// <param name="format">   A capture format. </param>
        [SecuritySafeCritical]
		public void Save(Stream output, TerminalCaptureFormat format, TerminalCaptureOptions options)
		{
			if (output == null)
			{
				throw new ArgumentNullException("output");
			}
			CheckDisposed();
			// Captures through the buffer using its current font; the stream is left open for the
			// caller.
			screenBuffer.Capture(output, format, options, screenBuffer.Font, ConnectionPhase.Inactive);
		}

        /// <summary>
        /// Saves buffered text into a file.
        /// </summary>
        /// <param name="path">   File destination. </param>
        /// <param name="format">   A capture format. </param>
        [SecuritySafeCritical]
		public void Save(string path, TerminalCaptureFormat format, TerminalCaptureOptions options)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}
			CheckDisposed();
			// File.Create replaces an existing file, and the stream is closed when the capture
			// finishes or throws.
			using (Stream stream = File.Create(path))
			{
				Save(stream, format, options);
			}
		}

		[SecuritySafeCritical]
		public void Save(Stream output, TerminalCaptureFormat format)
		{
			Save(output, format, TerminalCaptureOptions.None);
		}

		[SecuritySafeCritical]
		public void Save(string path, TerminalCaptureFormat format)
		{
			Save(path, format, TerminalCaptureOptions.None);
		}

        /// <summary>
        ///  Gets selected text from the terminal screen.
        /// </summary>
        /// <returns> Text string selected by user or null. </returns>
        public string GetSelectedText()
        {
            return screenBuffer.GetSelectedText();
        }

        /// <summary>
        /// Sets a text selection spanning from startColumn to endColumn and startRow to endRow.
        /// </summary>
        /// <param name="startColumn">   The starting column of the text selection. </param>
        /// <param name="startRow"> The starting row of the text selection. </param>
        /// <param name="endColumn">   The ending column of the text selection. </param>
        /// <param name="endRow"> The ending row of the text selection. </param>
        public void SetSelection(int startColumn, int startRow, int endColumn, int endRow)
		{
			// Ignored during a mouse drag, so code cannot disturb a selection in progress. It uses
			// the configured mode with unit Left, and raises SelectionChanged on every call.
			if (selecting)
			{
				return;
			}
			screenBuffer.SetSelection(new Point(startColumn, startRow), new Point(endColumn, endRow), selectionMode, TabAlignment.Left);
			OnSelectionChanged(new SelectionChangedEventArgs());
		}

        /// <summary>
        /// Clears text selection.
        /// </summary>
        /// <remarks>
        ///   Calling this method has the same affect as if calling SetSelection(0, 0, 0, 0);
        /// </remarks>
        public void ResetSelection()
        {
            SetSelection(0, 0, 0, 0);
        }

		/// <summary>
		/// The async bind runs BindCore through AsyncOperationResult, with ExecuteAsync dispatching by
		/// AsyncMethod. BeginBind and BindAsync share this path.
		/// </summary>
		private static IAsyncResult BeginAsync(bool isTaskBased, TerminalControl control, TerminalControl.AsyncMethod method, AsyncCallback callback, object state, params object[] args)
		{
			// Starts the operation immediately; ExecuteAsync later receives the control, the
			// AsyncMethod value and args.
			AsyncOperationResult invocation = new AsyncOperationResult(isTaskBased, new AsyncOperationResult.OperationCallback(TerminalControl.ExecuteAsync), control, method, null, callback, state, args);
			invocation.Start();
			return invocation;
		}

		private static object EndAsync(IAsyncResult asyncResult, TerminalControl control, string methodName, out Exception error, params Enum[] methods)
		{
			// Finish checks the result against the control, method name and allowed methods; the
			// error is returned, not thrown, so callers can choose.
			AsyncOperationResult invocation = AsyncOperationResult.Finish(asyncResult, control, methodName, methods);
			error = invocation.Error;
			return invocation.Result;
		}

		private static object EndAsyncAndThrow(IAsyncResult asyncResult, TerminalControl control, string methodName, params Enum[] methods)
		{
			Exception ex;
			object result = TerminalControl.EndAsync(asyncResult, control, methodName, out ex, methods);
			if (ex != null)
			{
				throw ex;
			}
			return result;
		}

        private static bool ShouldObserveException(object owner, TerminalControl.AsyncMethod method)
		{
			return false;
		}

		/// <summary>
		/// Runs on the asynchronous path; only Bind2 is defined, and any other value throws
		/// InvalidOperationException.
		/// </summary>
		private static object ExecuteAsync(object owner, Enum method, object[] args)
		{
			TerminalControl terminalControl = (TerminalControl)owner;
			TerminalControl.AsyncMethod asyncMethod = (TerminalControl.AsyncMethod)method;
			switch (asyncMethod)
			{
			case TerminalControl.AsyncMethod.Bind2:
				terminalControl.BindCore((IShellChannelFactory)args[0]);
				return null;
			default:
				throw new InvalidOperationException("Invalid asynchronous method.");
			}
		}

		/// <summary>
		/// Bridges the IAsyncResult pattern to a Task: CompleteAsync, invoked as the completion
		/// callback, moves the result, cancellation or error into the TaskCompletionSource whose
		/// Task is returned.
		/// </summary>
		private static Task<T> RunAsTask<T, U>(TerminalControl control, TerminalControl.AsyncMethod method, TerminalControl.ResultConverter<T, U> converter, object state, params object[] args)
		{
			TerminalControl.AsyncOperationState<T, U> operation = new TerminalControl.AsyncOperationState<T, U>();
			operation.control = control;
			operation.method = method;
			operation.converter = converter;
			operation.completion = new TaskCompletionSource<T>(state);
			operation.observeException = TerminalControl.ShouldObserveException(operation.control, operation.method);
			AsyncCallback callback = new AsyncCallback(operation.CompleteAsync);
			TerminalControl.BeginAsync(true, operation.control, operation.method, callback, state, args);
			return operation.completion.Task;
		}

        private static Task<T> RunAsTask<T>(TerminalControl control, TerminalControl.AsyncMethod method, object state, params object[] args)
		{
			return TerminalControl.RunAsTask<T, T>(control, method, null, state, args);
		}

        /// <summary>
        ///  Begins an asynchronous version of the <see cref="Bind(IShellChannelFactory)"/> method.
        /// </summary>
        /// <param name="factory">   A communication channel factory.</param>
        /// <param name="state">   A user-defined object that qualifies or contains information about an asynchronous bind operation.</param>
        /// <param name="callback">   The method to be called when the asynchronous bind operation is completed.</param>
        /// <returns> An <see cref="IAsyncResult"/> instance that represents the asynchronous method. </returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public IAsyncResult BeginBind(IShellChannelFactory factory, AsyncCallback callback, object state)
        {
            // Same checks as Bind, made before starting so argument and state errors surface
            // synchronously instead of through EndBind.
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }
            CheckDisposed();
            if (channelHost.IsBound)
            {
                throw new TerminalException(TerminalExceptionStatus.OperationFailure, "The terminal is already bound to a channel.");
            }
            return BeginAsync(false, this, TerminalControl.AsyncMethod.Bind2, callback, state, new object[]
            {
                factory
            });
        }
        /// <summary>
        /// Performs an asynchronous version of the <see cref="Bind(IShellChannelFactory)"/> method.
        /// </summary>
        /// <param name="factory"> A communication channel factory.</param>
        /// <param name="state"> A user-defined object that qualifies or contains information about an asynchronous bind operation.</param>
        /// <returns>An object that represents the asynchronous call.</returns>
        public Task BindAsync(IShellChannelFactory factory, object state = null)
        {
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }
            CheckDisposed();
            if (channelHost.IsBound)
            {
                throw new TerminalException(TerminalExceptionStatus.OperationFailure, "The terminal is already bound to a channel.");
            }
            // Uses the task-based flavour of the shared path; the Task completes with null, since
            // BindCore returns nothing.
            return TerminalControl.RunAsTask<object>(this, TerminalControl.AsyncMethod.Bind2, state, new object[]
            {
                factory
            });
        }

        /// <summary>
        /// Ends a pending asynchronous bind operation.
        /// </summary>
        /// <param name="asyncResult"> A reference to the outstanding asynchronous operation. </param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public void EndBind(IAsyncResult asyncResult)
        {
            // Rethrows any exception that occurred in BindCore on the asynchronous path.
            TerminalControl.EndAsyncAndThrow(asyncResult, this, "Bind", new Enum[]
            {
                TerminalControl.AsyncMethod.Bind2
            });
        }

        bool ITerminal.IsDisposed {
            get
            {
                return IsDisposed;
            }
        }

        private sealed class AsyncOperationState<T, U>
        {
            public TaskCompletionSource<T> completion;

            public bool observeException;

            public TerminalControl control;

            public TerminalControl.AsyncMethod method;

            public TerminalControl.ResultConverter<T, U> converter;

            public AsyncOperationState()
            {
            }

            /// <summary>
            /// Completion callback. A null error sets the result, converted by the converter if one
            /// was given or cast otherwise. OperationCanceledException cancels the task, and any
            /// other error faults it. Exceptions thrown by EndAsync itself are mapped the same way,
            /// and the TrySet calls leave an already completed task unchanged.
            /// </summary>
            public void CompleteAsync(IAsyncResult asyncResult)
            {
                try
                {
                    Exception ex;
                    object result = TerminalControl.EndAsync(asyncResult, this.control, null, out ex, new Enum[]
                    {
                    this.method
                    });
                    if (ex == null)
                    {
                        T value;
                        if (this.converter != null)
                        {
                            value = this.converter((U)result);
                        }
                        else
                        {
                            value = (T)result;
                        }
                        this.completion.TrySetResult(value);
                    }
                    else if (ex is OperationCanceledException)
                    {
                        this.completion.TrySetCanceled();
                    }
                    else
                    {
                        this.completion.TrySetException(ex);
                    }
                }
                catch (OperationCanceledException)
                {
                    this.completion.TrySetCanceled();
                }
                catch (Exception ex)
                {
                    this.completion.TrySetException(ex);
                }
                if (this.observeException)
                {
                    Exception observed = this.completion.Task.Exception;
                }
            }
        }

        private delegate void VoidCallback();

        /// <summary>
        /// Converts an asynchronous result of type U into the Task result type T for RunAsTask.
        /// </summary>
        private delegate T ResultConverter<out T, U>(U source);

        /// <summary>
        /// Result of GetMouseMode: None means the event stays local, MouseTracking sends it to the
        /// host, and MouseTrackingWithShift lets local selection happen while tracking is on.
        /// </summary>
        private enum MouseMode
        {
            None,
            MouseTracking,
            MouseTrackingWithShift
        }

        /// <summary>
        /// Identifies the operation ExecuteAsync runs; EndAsync checks the completed operation
        /// against it.
        /// </summary>
        private enum AsyncMethod
        {
            Bind2
        }
    }
}
