/*
 * Sits between a terminal buffer and its former action handler, batching printable characters and
 * forwarding the rest under the buffer's own lock. The constructor installs the proxy as the
 * buffer's ActionHandler and keeps the previous handler as nextHandler, so buffer callbacks reach
 * the proxy first. WriteCharacter appends to pendingText and tracks a local caretColumn, and
 * FlushPending hands the whole batch to buffer.WriteText in one call and resets the column. The
 * locked commands flush first so queued text lands before them, and the margin getters flush when
 * a carriage return is waiting. Activation requests are only recorded here and are passed on later
 * by FlushRefresh.
 */
using System;
using System.Text;
using System.Threading;
namespace AlsaVia.TerminalEmulation
{
	internal class SynchronizedTerminalProxy : IScreenBuffer, IActionHandler
	{
		private readonly ITerminalBuffer buffer;
		private readonly IActionHandler nextHandler;
		/// <summary>
		/// This is the same object as buffer.SyncRoot, so the proxy and the buffer serialize on one
		/// lock; Monitor is reentrant, so FlushPending can retake it while a caller already holds
		/// it.
		/// </summary>
		private readonly object syncRoot;
		private StringBuilder pendingText;
		/// <summary>
		/// Column the caret is taken to be at while text is queued: it starts at buffer.LeftMargin,
		/// grows by one per printable character and goes back to buffer.LeftMargin after each
		/// non-empty flush.
		/// </summary>
		private int caretColumn;
		/// <summary>
		/// Set by '\r'; the carriage return stays queued in pendingText until a later character, a
		/// locked command or a margin read flushes it.
		/// </summary>
		private bool pendingCarriageReturn;
		/// <summary>
		/// Set by Activate and cleared by FlushRefresh, both under activationLock, which is a
		/// separate lock from syncRoot.
		/// </summary>
		private bool activationPending;
		private object activationLock;
		public SynchronizedTerminalProxy(ITerminalBuffer terminalBuffer)
		{
			this.buffer = terminalBuffer;
			this.syncRoot = this.buffer.SyncRoot;
			// The old handler must be read before the assignment below, or nextHandler would point
			// back at this proxy.
			this.nextHandler = this.buffer.ActionHandler;
			this.buffer.ActionHandler = this;
			this.pendingText = new StringBuilder();
			this.caretColumn = this.buffer.LeftMargin;
			this.pendingCarriageReturn = false;
			buffer.ScreenChanged += new EventHandler(this.Buffer_ScreenChanged);
			buffer.BufferResized += new EventHandler(this.Buffer_BufferResized);
			this.activationLock = new object();
		}
		int IScreenBuffer.ScrollTop
		{
			get
			{
				return this.buffer.ScrollTop;
			}
			set
			{
				bool lockTaken = false;
				object obj2 = null;
				try
				{
					Monitor.Enter(obj2 = (this.syncRoot), ref lockTaken);
					// Queued text is written before the setting changes, so it is applied under
					// the old value; the other locked setters follow the same order.
					this.FlushPending();
					this.buffer.ScrollTop = value;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(obj2);
					}
				}
			}
		}
		int IScreenBuffer.ScrollBottom
		{
			get
			{
				return this.buffer.ScrollBottom;
			}
			set
			{
				bool lockTaken = false;
				object obj2 = null;
				try
				{
					Monitor.Enter(obj2 = (this.syncRoot), ref lockTaken);
					this.FlushPending();
					this.buffer.ScrollBottom = value;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(obj2);
					}
				}
			}
		}
		ConsoleUnderline IScreenBuffer.UnderlineStyle
		{
			get
			{
				return this.buffer.UnderlineStyle;
			}
			set
			{
				bool lockTaken = false;
				object obj2 = null;
				try
				{
					Monitor.Enter(obj2 = (this.syncRoot), ref lockTaken);
					this.FlushPending();
					this.buffer.UnderlineStyle = value;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(obj2);
					}
				}
			}
		}
		ScrollDirection IScreenBuffer.ScrollDirection
		{
			get
			{
				return this.buffer.ScrollDirection;
			}
			set
			{
				bool lockTaken = false;
				object obj2 = null;
				try
				{
					Monitor.Enter(obj2 = (this.syncRoot), ref lockTaken);
					this.FlushPending();
					this.buffer.ScrollDirection = value;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(obj2);
					}
				}
			}
		}
		EraseMode IScreenBuffer.EraseMode
		{
			get
			{
				return this.buffer.EraseMode;
			}
		}
		public CursorStyle CursorStyle
		{
			get
			{
				return this.buffer.CursorStyle;
			}
			set
			{
				bool lockTaken = false;
				object obj2 = null;
				try
				{
					Monitor.Enter(obj2 = (this.syncRoot), ref lockTaken);
					this.FlushPending();
					this.buffer.CursorStyle = value;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(obj2);
					}
				}
			}
		}
		bool IScreenBuffer.AutoWrapEnabled
		{
			get
			{
				return this.buffer.AutoWrapEnabled;
			}
			set
			{
				bool lockTaken = false;
				object obj2 = null;
				try
				{
					Monitor.Enter(obj2 = (this.syncRoot), ref lockTaken);
					this.FlushPending();
					this.buffer.AutoWrapEnabled = value;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(obj2);
					}
				}
			}
		}
		public bool OriginMode
		{
			get
			{
				return this.buffer.OriginMode;
			}
			// Unlike the other setters, this one neither locks nor flushes pending text.
			set
			{
				this.buffer.OriginMode = value;
			}
		}
		public int BottomMargin
		{
			get
			{
				return this.buffer.BottomMargin;
			}
		}
		public int Width
		{
			get
			{
				return this.buffer.Width;
			}
		}
		int IScreenBuffer.LeftMargin
		{
			get
			{
				bool lockTaken = false;
				int num;
				object obj2 = null;
				try
				{
					Monitor.Enter(obj2 = (this.syncRoot), ref lockTaken);
					// A waiting carriage return is flushed first so the result reflects it; with
					// only plain text queued, the local caretColumn is returned as it stands.
					if (this.pendingCarriageReturn)
					{
						this.FlushPending();
						this.OnCaretChanged();
					}
					num = this.caretColumn;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(obj2);
					}
				}
				return num;
			}
		}
		public int RightMargin
		{
			get
			{
				bool lockTaken = false;
				int num;
				object obj2 = null;
				try
				{
					Monitor.Enter(obj2 = (this.syncRoot), ref lockTaken);
					if (this.pendingCarriageReturn)
					{
						this.FlushPending();
						this.OnCaretChanged();
					}
					// The value is clamped to one below buffer.BottomMargin: with BottomMargin 80,
					// caretColumn 80 returns 79, while caretColumn 12 returns 12.
					num = ((this.caretColumn >= this.buffer.BottomMargin) ? (this.buffer.BottomMargin - 1) : this.caretColumn);
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(obj2);
					}
				}
				return num;
			}
		}
		public int TopMargin
		{
			get
			{
				bool lockTaken = false;
				int num;
				object obj2 = null;
				try
				{
					Monitor.Enter(obj2 = (this.syncRoot), ref lockTaken);
					if (this.pendingCarriageReturn)
					{
						this.FlushPending();
						this.OnCaretChanged();
					}
					// Only the flush matters here; the value itself comes straight from the
					// buffer.
					num = this.buffer.TopMargin;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(obj2);
					}
				}
				return num;
			}
		}
		int IScreenBuffer.Height
		{
			get
			{
				return this.buffer.Height;
			}
		}
		int IScreenBuffer.MaxHistory
		{
			get
			{
				return this.buffer.MaxHistory;
			}
		}
		private void Buffer_ScreenChanged(object sender, EventArgs e)
		{
			// The handler takes no lock itself; FlushPending locks on its own, but OnBeforeChange
			// runs outside syncRoot.
			this.FlushPending();
			this.OnBeforeChange();
		}
		private void Buffer_BufferResized(object sender, EventArgs e)
		{
			// pendingText is not written here; only the column is reset, then the caret,
			// after-change and reset hooks run in that order.
			this.caretColumn = this.buffer.LeftMargin;
			this.OnCaretChanged();
			this.OnAfterChange();
			this.OnReset();
		}
		/// <summary>
		/// Trace for "ab\rc" from column 0 with BottomMargin 80: 'a' and 'b' are queued and raise
		/// OnCharWritten, leaving the column at 2; '\r' is queued and sets the flag; 'c' is queued,
		/// then all four characters go out in one WriteText and the column returns to LeftMargin,
		/// with no OnCharWritten for 'c'.
		/// </summary>
		public virtual void WriteCharacter(char character)
		{
			object obj2 = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(obj2 = (this.syncRoot), ref lockTaken);
				this.OnBeforeChange();
				// Every character is queued before the checks, so control characters also reach
				// the buffer through WriteText.
				this.pendingText.Append(character);
				if (SynchronizedTerminalProxy.IsControlCharacter(character))
				{
					if (character == '\r')
					{
						this.pendingCarriageReturn = true;
					}
					else
					{
						this.FlushPending();
						this.OnCaretChanged();
					}
				}
				else if (this.pendingCarriageReturn)
				{
					this.FlushPending();
					this.OnCaretChanged();
				}
				else
				{
					this.OnCharWritten(character);
					this.caretColumn++;
					// Reaching buffer.BottomMargin flushes the batch; with BottomMargin 80 and a
					// start at column 0, the 80th printable character triggers it.
					if (this.caretColumn >= this.buffer.BottomMargin)
					{
						this.FlushPending();
						this.OnCaretChanged();
					}
				}
				this.OnAfterChange();
				// These hooks run after OnAfterChange; '\n' was already flushed as a control
				// character above, so OnLineFeed runs with it written to the buffer.
				switch (character)
				{
				case '\b':
				case '\x007f':
					this.OnCaretChanged();
					break;
				case '\n':
					this.OnLineFeed();
					this.OnCaretChanged();
					break;
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj2);
				}
			}
		}
		/// <summary>
		/// ScrollUp, ScrollDown, ClearHistory and ClearDisplay call the buffer directly, without
		/// taking syncRoot or flushing pending text.
		/// </summary>
		public void ScrollUp()
		{
			this.buffer.ScrollUp();
		}
		public void ScrollDown()
		{
			this.buffer.ScrollDown();
		}
		public void ClearHistory()
		{
			this.buffer.InsertLine();
		}
		public void ClearDisplay()
		{
			this.buffer.DeleteLine();
		}
		public void SetScrollRegion(int top, int bottom)
		{
			bool lockTaken = false;
			object obj2 = null;
			try
			{
				Monitor.Enter(obj2 = (this.syncRoot), ref lockTaken);
				this.FlushPending();
				this.OnBeforeChange();
				this.buffer.SetScrollRegion(top, bottom);
				// The column resets to buffer.LeftMargin after the buffer has applied the new
				// region.
				this.caretColumn = this.buffer.LeftMargin;
				this.OnCaretChanged();
				this.OnAfterChange();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj2);
				}
			}
		}
		public void ClearRegion(int x1, int y1, int x2, int y2)
		{
			bool lockTaken = false;
			object obj2 = null;
			try
			{
				Monitor.Enter(obj2 = (this.syncRoot), ref lockTaken);
				this.FlushPending();
				this.OnBeforeChange();
				this.buffer.ClearRegion(x1, y1, x2, y2);
				// caretColumn is not reset here, unlike in SetScrollRegion and EraseLine.
				this.OnCaretChanged();
				this.OnAfterChange();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj2);
				}
			}
		}
		public void CopyRegion(int sourceX, int sourceY, int width, int height, int targetX, int targetY)
		{
			bool lockTaken = false;
			object obj2 = null;
			try
			{
				Monitor.Enter(obj2 = (this.syncRoot), ref lockTaken);
				this.FlushPending();
				this.OnBeforeChange();
				this.buffer.CopyRegion(sourceX, sourceY, width, height, targetX, targetY);
				this.OnCaretChanged();
				this.OnAfterChange();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj2);
				}
			}
		}
		public void ClearScreen(ClearMode clearMode)
		{
			bool lockTaken = false;
			object obj2 = null;
			try
			{
				Monitor.Enter(obj2 = (this.syncRoot), ref lockTaken);
				this.FlushPending();
				this.OnBeforeChange();
				this.buffer.ClearScreen(clearMode);
				this.OnCaretChanged();
				this.OnAfterChange();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj2);
				}
			}
		}
		public void EraseLine(EraseMode eraseMode, bool selective)
		{
			bool lockTaken = false;
			object obj2 = null;
			try
			{
				Monitor.Enter(obj2 = (this.syncRoot), ref lockTaken);
				this.FlushPending();
				this.OnBeforeChange();
				this.buffer.EraseLine(eraseMode, selective);
				this.caretColumn = this.buffer.LeftMargin;
				this.OnCaretChanged();
				this.OnAfterChange();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj2);
				}
			}
		}
		public void ReportStatus(ReportType reportType)
		{
			bool lockTaken = false;
			object obj2 = null;
			try
			{
				Monitor.Enter(obj2 = (this.syncRoot), ref lockTaken);
				this.FlushPending();
				this.OnBeforeChange();
				this.buffer.ReportStatus(reportType);
				// ReportStatus raises no caret hook.
				this.OnAfterChange();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj2);
				}
			}
		}
		void IScreenBuffer.MoveCursor(int column, int row)
		{
			bool lockTaken = false;
			object obj2 = null;
			try
			{
				Monitor.Enter(obj2 = (this.syncRoot), ref lockTaken);
				this.FlushPending();
				// Only the flush happens here; caretColumn is not updated from the new position.
				this.buffer.MoveCursor(column, row);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj2);
				}
			}
		}
		public void FlushAll()
		{
			// Text is flushed before the refresh, so the forwarded Activate runs with every queued
			// character already written to the buffer.
			this.FlushPending();
			this.FlushRefresh();
		}
		private void FlushPending()
		{
			bool lockTaken = false;
			object obj2 = null;
			try
			{
				Monitor.Enter(obj2 = (this.syncRoot), ref lockTaken);
				if (this.pendingText.Length > 0)
				{
					this.buffer.WriteText(this.pendingText.ToString());
					// Setting Length to 0 empties the builder in place so it can be reused.
					this.pendingText.Length = 0;
					this.caretColumn = this.buffer.LeftMargin;
				}
				// The flag clears even when nothing was queued.
				this.pendingCarriageReturn = false;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj2);
				}
			}
		}
		/// <summary>
		/// Empty hooks for subclasses; the call sites fix their order, e.g. OnBeforeChange, then
		/// OnCharWritten, then OnAfterChange for a printable character.
		/// </summary>
		protected virtual void OnCaretChanged()
		{
		}
		protected virtual void OnCharWritten(char character)
		{
		}
		protected virtual void OnLineFeed()
		{
		}
		protected virtual void OnBeforeChange()
		{
		}
		protected virtual void OnAfterChange()
		{
		}
		protected virtual void OnReset()
		{
		}
		/// <summary>
		/// '\r' is in this set but WriteCharacter handles it apart from the others; characters
		/// outside the list, including other controls such as ESC, take the printable path and
		/// advance caretColumn.
		/// </summary>
		private static bool IsControlCharacter(char character)
		{
			char c = character;
			switch (c)
			{
			case '\a':
			case '\b':
			case '\t':
			case '\n':
			case '\r':
			case '\x007f':
				return true;
			}
			return false;
		}
		public void FlushRefresh()
		{
			// Unlocked fast path that takes no lock when nothing is pending; the flag is then
			// reread and cleared under activationLock, so two concurrent calls forward at most one
			// Activate.
			if (!this.activationPending)
			{
				return;
			}
			bool flag;
			bool lockTaken = false;
			object obj2 = null;
			try
			{
				Monitor.Enter(obj2 = (this.activationLock), ref lockTaken);
				flag = this.activationPending;
				this.activationPending = false;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj2);
				}
			}
			if (flag)
			{
				// This call is made after the lock is released, so Activate is not blocked while
				// nextHandler works; several Activate calls between refreshes collapse into one.
				this.nextHandler.Activate();
			}
		}
		void IActionHandler.Activate()
		{
			bool lockTaken = false;
			object obj2 = null;
			try
			{
				Monitor.Enter(obj2 = (this.activationLock), ref lockTaken);
				this.activationPending = true;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj2);
				}
			}
		}
		public void ForwardUpdate()
		{
			// Sends a reset on to nextHandler, while a Reset sent to this proxy is dropped.
			this.nextHandler.Reset();
		}
		void IActionHandler.Reset()
		{
		}
		void IActionHandler.ReadCursorPosition(ref int column, ref int row)
		{
			// Cursor queries go straight to nextHandler, and queued text is not flushed first.
			this.nextHandler.ReadCursorPosition(ref column, ref row);
		}
		void IScreenBuffer.RequestAction(ActionRequestEventArgs e)
		{
			// Action requests go to nextHandler.HandleAction, while HandleAction on the proxy
			// itself drops them.
			this.nextHandler.HandleAction(e);
		}
		void IActionHandler.HandleAction(ActionRequestEventArgs e)
		{
		}
		LineStyle IScreenBuffer.LineStyle
		{
			get
			{
				return this.buffer.LineStyle;
			}
			set
			{
				// An unchanged style is ignored; a real change forwards Flush to nextHandler
				// without flushing this proxy's pending text.
				if (this.buffer.LineStyle == value)
				{
					return;
				}
				this.buffer.LineStyle = value;
				this.nextHandler.Flush();
			}
		}
		void IActionHandler.Flush()
		{
		}
	}
}
