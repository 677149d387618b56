/*
 * Evaluates script trigger conditions against a ScreenBuffer reached through a shared
 * ScriptRunContext. Each matcher mirrors one ScriptEvent and builds matchers for its children the
 * first time First or Second is read, all sharing the same context. Step9 and Step11 keep their
 * own copy of screen rows: the constructor loads it, ReplaceChar patches it as characters arrive,
 * and ResizeRegion reshapes it after a resize. Evaluate reads the screen's pending text, cached
 * row, margins and write flag. It reports each result to context.Match, adding the event with a
 * point on a hit and removing it on a miss.
 */
using System;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;

namespace AlsaVia.TerminalEmulation
{

    /// <summary>
    /// Evaluates one node of a script event tree against the terminal screen. And and Or nodes
    /// combine two children, Not negates one, and every other kind tests the screen itself and
    /// records where it matched.
    /// </summary>
    internal class ScriptEventMatcher
    {

        #region Fields

        /// <summary>
        /// Marker for no position yet; lastPosition starts here, so CurrentLine reads -1 until
        /// ReplaceChar records a character.
        /// </summary>
        private readonly Point noPosition;
        private ScriptRunContext context;
        /// <summary>
        /// Copy of screen text, one StringBuilder per row, for Step9 and Step11; null for every
        /// other kind, which makes ReplaceChar ignore them.
        /// </summary>
        private StringBuilder[] lines;
        /// <summary>
        /// Area in screen coordinates that ReplaceChar and CurrentText accept; it stays
        /// Rectangle.Empty when the event has no RegionSize, and then contains no position.
        /// </summary>
        private Rectangle region;
        /// <summary>
        /// Screen size as a rectangle; while it is empty, PositionInScreen fails and ResizeRegion
        /// does nothing.
        /// </summary>
        private Rectangle screenBounds;
        private Point lastPosition;
        /// <summary>
        /// True until the first Step9 or Step11 evaluation, which scans every stored row; later
        /// evaluations look only at the row last changed.
        /// </summary>
        private bool firstScan;
        private ScriptEventMatcher first;
        private ScriptEventMatcher second;
        private bool isMatch;
        private ScriptEvent data;

        #endregion

        #region Constructors

        // constructors

        public ScriptEventMatcher(ScriptEvent scriptEvent, ScriptRunContext runContext)
        {
            this.Data = scriptEvent;
            this.context = runContext;
            this.noPosition = new Point(-1, -1);
            this.lastPosition = this.noPosition;
            this.firstScan = true;
            var kind = this.Kind;
            switch (kind)
            {
                // Here Screen.Width counts rows and BottomMargin counts columns. Step9 copies the
                // whole screen from (0, 0) and stores that size back on the event, with width
                // BottomMargin and height Width.
                case SequenceKind.Step9:
                    this.lines = new StringBuilder[this.Screen.Width];
                    this.LoadLines(0, new Point(0, 0), this.Screen.BottomMargin);
                    scriptEvent.RegionSize = new Size(this.Screen.BottomMargin,
                                                      this.Screen.Width);
                    break;

                case SequenceKind.Step11:
                    // Step11 copies RegionSize.Height rows of RegionSize.Width characters,
                    // starting at row Position.Y and column Position.X.
                    this.lines = new StringBuilder[this.Data.RegionSize.Height];
                    this.LoadLines(0,
                                   this.Data.Position,
                                   this.Data.RegionSize.Width);
                    break;
            }

            switch (this.Kind)
            {
                case SequenceKind.Step9:
                case SequenceKind.Step10:
                case SequenceKind.Step11:
                case SequenceKind.Step17:
                case SequenceKind.Step18:
                    // Only these kinds get screen bounds; for every other kind the rectangle stays
                    // empty.
                    this.screenBounds = new Rectangle(0,
                                                      0,
                                                      this.Screen.BottomMargin,
                                                      this.Screen.Width);
                    break;
            }

            if (scriptEvent.RegionSize != Size.Empty)
            {
                this.region = new Rectangle(scriptEvent.Position.X,
                                            scriptEvent.Position.Y,
                                            scriptEvent.RegionSize.Width,
                                            scriptEvent.RegionSize.Height);
            }
        }

        #endregion

        #region Properties

        // properties

        public int CurrentLine
        {
            // Row of the last character given to ReplaceChar, or -1 before any; only matchers with
            // stored lines update it.
            get { return this.lastPosition.Y; }
        }


        public ScriptEvent Data
        {
            get { return this.data; }
            private set { this.data = value; }
        }

        public SequenceKind Kind
        {
            get { return this.Data.Id; }
        }

        private ScreenBuffer Screen
        {
            get { return this.context.Console; }
        }

        public ScriptEventMatcher First
        {
            get
            {
                // Built on first read and cached; null when the event has no first child. And and
                // Or read both children and Not reads First, so those nodes need them.
                if (this.first == null && this.Data.First != null)
                {
                    this.first = new ScriptEventMatcher(this.Data.First,
                                                        this.context);
                }
                return this.first;
            }
        }

        public ScriptEventMatcher Second
        {
            get
            {
                if (this.second == null && this.Data.Second != null)
                {
                    this.second = new ScriptEventMatcher(this.Data.Second,
                                                         this.context);
                }
                return this.second;
            }
        }

        public bool IsMatch
        {
            get
            {
                // Operator nodes compute the value from their children on every read; leaves
                // return the stored flag, which stays set until something clears it.
                switch (this.Data.Id)
                {
                    case SequenceKind.And:
                        return this.First.IsMatch &&
                            this.Second.IsMatch;
                    case SequenceKind.Or:
                        return this.First.IsMatch ||
                            this.Second.IsMatch;
                    case SequenceKind.Not:
                        return !this.First.IsMatch;
                    default: return this.isMatch;
                }
            }

            set
            {
                switch (this.Data.Id)
                {
                    case SequenceKind.And:
                    case SequenceKind.Or:
                    case SequenceKind.Not:
                        throw new InvalidOperationException(
                            "Cannot set IsMatch on operation ScriptEvent.");

                    default:
                        this.isMatch = value;
                        break;
                }
            }
        }

        #endregion

        #region Public methods

        // public methods

        public void ResizeRegion(Size size)
        {
            // Returns at once for kinds without screen bounds, so only the kinds given bounds in
            // the constructor react to a resize.
            if (this.screenBounds.Width == 0 ||
                this.screenBounds.Height == 0) return;
            // size.Height is the new row count and size.Width the new column count. Going from 24
            // rows of 80 to Size(100, 30), rows 0 to 23 gain 20 spaces and rows 24 to 29 are read
            // fresh from the screen.
            if (this.Kind == SequenceKind.Step9)
            {
                var oldLines = this.lines;
                // Takes the old width from row 0, so at least one stored row is required.
                var oldWidth = oldLines[0].Length;
                if (size.Height != this.lines.Length)
                {
                    this.lines = new StringBuilder[size.Height];
                    // Array.Copy keeps the same StringBuilder objects, so the padding and trimming
                    // below change them in place; when the row count shrinks, rows past the new
                    // count are dropped.
                    Array.Copy(oldLines, this.lines,
                               Math.Min(oldLines.Length, this.lines.Length));
                }
                var difference = Math.Abs(size.Width - oldWidth);
                var keptRows = Math.Min(oldLines.Length, this.lines.Length);
                for (var row = 0; row < keptRows; row++)
                {
                    if (oldWidth < size.Width)
                    {
                        this.lines[row].Append("".PadRight(difference, ' '));
                    }
                    else if (oldWidth > size.Width)
                    {
                        this.lines[row].Remove(size.Width, difference);
                    }
                }
                if (this.lines.Length > oldLines.Length)
                {
                    this.LoadLines(oldLines.Length,
                                   new Point(0, 0),
                                   this.Screen.BottomMargin);
                }
            }
            // Bounds are refreshed from the screen's current size after every resize.
            this.screenBounds = new Rectangle(0,
                                              0,
                                              this.Screen.BottomMargin,
                                              this.Screen.Width);
        }

        private void LoadLines(int startRow, Point origin, int length)
        {
            // Replaces each row from startRow to the end with a fresh read of length characters at
            // row origin.Y + row, column origin.X; rows before startRow are kept.
            for (var row = startRow; row < this.lines.Length; row++)
            {
                var str = this.Screen.ReadScreenText(origin.Y + row,
                                                     origin.X,
                                                     length);
                this.lines[row] = new StringBuilder(str);
            }
        }

        public void ReplaceChar(char character, int row, int column)
        {
            switch (this.Kind)
            {
                default:
                    if (this.lines == null) return;
                    // The position is recorded before the region check, so CurrentLine follows
                    // every written character, even one outside the region.
                    this.lastPosition = new Point(column, row);
                    if (!this.region.Contains(this.lastPosition)) return;
                    // Converts to region-relative indices and swaps one character in place; with
                    // Position (10, 5), a write at column 12, row 7 changes index 2 of stored row
                    // 2.
                    var i = column - this.Data.Position.X;
                    this.lines[row - this.Data.Position.Y].Remove(i, 1).Insert(i, character);
                    break;

                case SequenceKind.And:
                case SequenceKind.Or:
                    // Operator nodes pass the character on, so every leaf in the tree sees it; Not
                    // has only one child.
                    this.First.ReplaceChar(character, row, column);
                    this.Second.ReplaceChar(character, row, column);
                    break;

                case SequenceKind.Not:
                    this.First.ReplaceChar(character, row, column);
                    break;
            }
        }

        public string CurrentText()
        {
            // Returns null when the last written character lies outside the region; otherwise
            // returns the stored row that character is on.
            if (!this.region.Contains(this.lastPosition)) return null;
            var num = this.lastPosition.Y - this.Data.Position.Y;
            return this.lines[num].ToString();
        }

        public string[] GetLines()
        {
            var array = new string[this.lines.Length];
            for (var num = 0; num < this.lines.Length; num++)
            {
                array[num] = this.lines[num].ToString();
            }
            return array;
        }

        public bool MatchesKind(SequenceKind kind)
        {
            // Depth-first: every node of this kind gets its flag set, because |= still visits the
            // second subtree after a hit in the first. Reading First and Second here builds the
            // child matchers.
            if (this.Kind == kind)
            {
                IsMatch = true;
                return true;
            }
            if (this.First == null) return false;
            var flag = this.First.MatchesKind(kind);
            if (this.Second != null)
            {
                flag |= this.Second.MatchesKind(kind);
            }
            return flag;
        }

        /// <summary>
        /// Evaluates the tree and records or clears the match in the run context. And and Or
        /// use the non-short-circuit &amp; and | operators so that both children are always
        /// evaluated and keep their recorded matches current.
        /// </summary>
        public bool Evaluate()
        {
            var flag = false;
            // Stays (-1, -1) for kinds that do not locate their match, such as Line, Delay and
            // Duration.
            var point = new Point(-1, -1);
            Match match = null;
            switch (this.Kind)
            {
                case SequenceKind.And:
                    flag = this.First.Evaluate() &
                        this.Second.Evaluate();
                    break;

                case SequenceKind.Or:
                    flag = this.First.Evaluate() |
                        this.Second.Evaluate();
                    break;

                case SequenceKind.Not:
                    flag = !this.First.Evaluate();
                    break;

                case SequenceKind.Prompt:
                    flag = this.TryMatch(this.Screen.PendingText, out match);
                    this.context.Match.IsPrompt = flag;
                    if (flag)
                    {
                        // The prompt is taken to end at column RightMargin on row TopMargin; with
                        // RightMargin 14 and a 9-character match, the point is column 5.
                        point = new Point(this.Screen.RightMargin - match.Length,
                                          this.Screen.TopMargin);
                    }
                    break;

                case SequenceKind.Line:
                    flag = this.Screen.PendingText.EndsWith("\n");
                    this.context.Match.IsLine = flag;
                    break;

                case SequenceKind.Text:
                case SequenceKind.Regex:
                    // Text and Regex latch: once they match, they stay matched. The point is
                    // recorded only on the evaluation where the match first happens.
                    var wasMatch = this.IsMatch;
                    if (!this.IsMatch)
                    {
                        // The return value is overwritten on the next line: a hit in TryMatch sets
                        // IsMatch, which that line reads.
                        flag = this.TryMatch(this.Screen.PendingText, out match);
                    }
                    flag = this.IsMatch;
                    if (flag && !wasMatch)
                    {
                        point = this.Kind == SequenceKind.Text
                            ? new Point(this.Screen.RightMargin - this.Data.Text.Length, this.Screen.TopMargin)
                            : new Point(this.Screen.RightMargin - match.Length, this.Screen.TopMargin);
                    }
                    break;

                case SequenceKind.Step10:
                    // Returning here skips the bookkeeping at the end, so context.Match is neither
                    // added to nor cleared for this event.
                    if (!this.PositionInScreen()) return false;
                    // Reads from Position.X to column BottomMargin on row Position.Y; with
                    // BottomMargin 80 and Position.X 10, the text must start the 70 characters
                    // read.
                    var str = this.ReadLineFrom(this.Data.Position.Y, this.Data.Position.X);
                    flag = str.StartsWith(this.Data.Text);
                    if (flag)
                    {
                        point = new Point(this.Data.Position.X, this.Data.Position.Y);
                    }
                    break;

                case SequenceKind.Step9:
                case SequenceKind.Step11:
                    if (this.Kind == SequenceKind.Step9)
                    {
                        // Step9 rebuilds its region from the current screen size on every
                        // evaluation, with Position as its origin.
                        this.Data.RegionSize = new Size(this.Screen.BottomMargin, this.Screen.Width);
                        this.region = new Rectangle(this.Data.Position.X,
                                                    this.Data.Position.Y,
                                                    this.Data.RegionSize.Width,
                                                    this.Data.RegionSize.Height);
                    }
                    if (!this.PositionInScreen()) return false;
                    if (!this.RegionFits()) return false;
                    if (this.firstScan)
                    {
                        // The first scan searches every stored row; when several contain the text,
                        // the last one sets the point, whose column is the index inside the stored
                        // row.
                        var array = this.GetLines();
                        for (var a = 0; a < array.Length; a++)
                        {
                            var num = array[a].IndexOf(this.Data.Text);
                            if (num >= 0)
                            {
                                flag = true;
                                point = new Point(num, this.Data.Position.Y + a);
                            }
                        }
                        this.firstScan = false;
                    }
                    else
                    {
                        // Later scans check only the row last changed by ReplaceChar, through
                        // CurrentText and CurrentLine.
                        var str2 = this.CurrentText();
                        if (str2 != null)
                        {
                            var num2 = str2.IndexOf(this.Data.Text);
                            if (num2 >= 0)
                            {
                                flag = true;
                                point = new Point(num2, this.CurrentLine);
                            }
                        }
                    }
                    break;

                case SequenceKind.Step12:
                    // Searches the cached row; the flag is recomputed on every evaluation,
                    // although TryMatch also sets IsMatch on a hit.
                    if (flag = this.ContainsMatch(this.Screen.ScreenText))
                    {
                        point = new Point(this.Screen.RightMargin - this.Data.Text.Length,
                                          this.Screen.TopMargin);
                    }
                    break;

                case SequenceKind.Char:
                    // True only for evaluations that run during a WriteCharacter call; the point
                    // is the column just left of RightMargin.
                    if (flag = this.Screen.AutoWrapEnabled)
                    {
                        point = new Point(this.Screen.RightMargin - 1, this.Screen.TopMargin);
                    }
                    break;

                default:
                    // Other kinds return the stored flag, which MatchesKind or the IsMatch setter
                    // supplies.
                    flag = this.IsMatch;
                    break;

                case SequenceKind.Delay:
                    // Met once the context's ElapsedDelay reaches Miliseconds: 500 is met at an
                    // elapsed delay of 500 or more.
                    flag = this.Data.Miliseconds <= this.context.ElapsedDelay;
                    break;

                case SequenceKind.Step16:
                    // Latches: once a write has been seen, the flag stays set after
                    // AutoWrapEnabled turns false.
                    this.IsMatch |= this.Screen.AutoWrapEnabled;
                    flag = this.IsMatch;
                    break;

                case SequenceKind.Step17:
                    if (!this.PositionInScreen()) return false;
                    // Requires RightMargin and TopMargin to equal Position.X and Position.Y
                    // exactly, with OriginMode on.
                    if ((flag = (this.Screen.RightMargin == this.Data.Position.X &&
                        this.Screen.TopMargin == this.Data.Position.Y &&
                        this.Screen.OriginMode)))
                    {
                        point = new Point(this.Screen.RightMargin, this.Screen.TopMargin);
                    }
                    break;

                case SequenceKind.Step18:
                    if (!this.PositionInScreen()) return false;
                    if (!this.RegionFits()) return false;
                    var other = new Point(this.Screen.RightMargin, this.Screen.TopMargin);
                    // Rectangle.Contains excludes the right and bottom edges, so a point on those
                    // edges does not count.
                    if ((flag = this.region.Contains(other) &&
                        this.Screen.OriginMode))
                    {
                        point = other;
                    }
                    break;

                case SequenceKind.Duration:
                    // Both operands are int tick counts; in the default unchecked context the
                    // subtraction stays correct across one wrap of Environment.TickCount.
                    flag = this.Data.Miliseconds <= (Environment.TickCount - this.context.ProcessStartedAt);
                    break;
            }
            // count is true when the Enabled bit is clear; only then is a hit recorded, and a hit
            // with the bit set leaves context.Match unchanged.
            var count = (this.Data.Options & ToggleFlags.Enabled) == 0;
            if (flag && count)
            {
                this.context.Match.AddMatch(this.Data, point, match);
                return flag;
            }
            if (!flag)
            {
                // Every miss, whatever the bit, clears any earlier match for this event.
                this.context.Match.RemoveMatch(this.Data);
            }
            return flag;
        }

        private bool RegionFits()
        {
            return this.screenBounds.Contains(this.region) | this.region.Equals(this.region);
        }

        private bool PositionInScreen()
        {
            // Fails for kinds without screen bounds, because an empty rectangle contains no point.
            return this.screenBounds.Contains(this.Data.Position);
        }

        private bool ContainsMatch(string text)
        {
            Match match;
            return this.TryMatch(text, out match);
        }

        /// <summary>
        /// Prompt requires the prompt match to end exactly at the end of the pending text. For
        /// Text, Step12 and Regex, a hit also sets the latched IsMatch.
        /// </summary>
        private bool TryMatch(string text, out Match match)
        {
            match = null;
            switch (this.Kind)
            {
                case SequenceKind.Prompt:
                    match = this.context.Prompt.Match(text);
                    // The match must end at the last character of the text, so a prompt followed
                    // by more output does not count.
                    if (match.Success && match.Index + match.Length == text.Length)
                    {
                        return true;
                    }
                    return false;

                default:
                    return false;

                case SequenceKind.Text:
                case SequenceKind.Step12:
                    // An empty Data.Text is found at index 0, so it matches any text; a hit
                    // latches IsMatch.
                    if (text.IndexOf(this.Data.Text) >= 0)
                    {
                        this.IsMatch = true;
                        return true;
                    }
                    return false;

                case SequenceKind.Regex:
                    // A regex hit also latches IsMatch, and the Match is handed back so Evaluate
                    // can use its length.
                    match = this.Data.Regex.Match(text);
                    if (match.Success)
                    {
                        this.IsMatch = true;
                        return true;
                    }
                    return false;
            }
        }

        private string ReadLineFrom(int row, int column)
        {
            // Reads from column up to BottomMargin, the column count used throughout this class.
            var length = this.Screen.BottomMargin - column;
            return this.ReadText(row, column, length);
        }

        private string ReadText(int row, int column, int length)
        {
            return this.Screen.ReadScreenText(row, column, length);
        }

        #endregion

    }

}
