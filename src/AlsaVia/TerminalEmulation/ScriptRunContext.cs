/*
 * Builds and runs one script evaluation. The constructor first checks the event tree against the
 * prompt and the current screen dimensions. It then builds the root matcher, creates an empty
 * match record and collects the distinct delay and duration thresholds. Callers then call
 * EvaluateEvents or TryMatchEvent, which pass through the matcher tree and write the outcome into
 * the shared ScriptMatch. The two GetTimeUntil methods tell the caller how long to wait before the
 * next time threshold could change a result. Matchers read Console, Prompt, Match, ElapsedDelay
 * and ProcessStartedAt back from this context, so it is the state they all share.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace AlsaVia.TerminalEmulation
{

    /// <summary>
    /// Holds everything one script run evaluates against: the prompt pattern, the screen, the
    /// matcher tree, the match record and the timing data.
    /// </summary>
    internal class ScriptRunContext
    {

        #region Fields

        /// <summary>
        /// Distinct Miliseconds values of every Delay node in the tree, in ascending order once the
        /// constructor finishes.
        /// </summary>
        private readonly List<int> delays;
        private readonly List<int> durations;
        /// <summary>
        /// Shared record of the run's result. Matchers add and remove per-node entries in it, and
        /// EvaluateEvents sets or clears its overall flags.
        /// </summary>
        private ScriptMatch scriptMatch;
        /// <summary>
        /// Root of the matcher tree. Child matchers are created from it lazily.
        /// </summary>
        private ScriptEventMatcher events;
        private Regex prompt;
        private ScreenBuffer console;
        /// <summary>
        /// Set by the caller. A Delay node matches once this value reaches that node's Miliseconds.
        /// </summary>
        private int elapsedDelay;
        /// <summary>
        /// Set by the caller. Duration nodes subtract it from Environment.TickCount, so it must be
        /// a value from that same clock.
        /// </summary>
        private int processStartedAt;

        #endregion

        #region Constructors

        // constructors

        public ScriptRunContext(ScriptEvent scriptEvent, Regex promptRegex, ScreenBuffer screen)
        {
            // Prompt and Console are assigned before Validate runs. Validate reads Prompt for
            // Prompt nodes and reads Console.Width and BottomMargin for every position and region
            // check.
            this.Prompt = promptRegex;
            this.Console = screen;
            // Validation runs before the matcher is built, because the matcher constructor reads
            // Position and RegionSize from the event.
            this.Validate(scriptEvent);
            this.Events = new ScriptEventMatcher(scriptEvent, this);
            // The matcher constructor reads only Console from this context, so Match can be
            // created after the matcher.
            this.Match = new ScriptMatch();
            this.delays = new List<int>();
            this.durations = new List<int>();
            // Durations (Duration) and delays (Delay) are gathered from the whole tree, stored
            // without duplicates and sorted, so the Next lookups can do a linear scan.
            this.CollectTimes(scriptEvent);
            this.delays.Sort();
            this.durations.Sort();
        }

        #endregion

        #region Properties

        // properties

        public bool IsSuccess
        {
            // Reflects the most recent EvaluateEvents call, whether it was made directly or
            // through TryMatchEvent.
            get { return this.Match.Success; }
        }


        public ScriptMatch Match
        {
            get { return this.scriptMatch; }
            private set { this.scriptMatch = value; }
        }

        public ScriptEventMatcher Events
        {
            get { return this.events; }
            private set { this.events = value; }
        }

        public Regex Prompt
        {
            get { return this.prompt; }
            private set { this.prompt = value; }
        }

        public ScreenBuffer Console
        {
            get { return this.console; }
            private set { this.console = value; }
        }

        /// <summary>
        /// Nothing in this class changes this value. It only carries what the caller sets, so Delay
        /// nodes can read it.
        /// </summary>
        public int ElapsedDelay
        {
            get { return elapsedDelay; }
            set { this.elapsedDelay = value; }
        }

        /// <summary>
        /// Has the same units as Environment.TickCount, in milliseconds. The Duration check relies
        /// on this.
        /// </summary>
        public int ProcessStartedAt
        {
            get { return processStartedAt; }
            set { this.processStartedAt = value; }
        }

        #endregion

        #region Public methods

        // public methods

        private void CollectTimes(ScriptEvent scriptEvent)
        {
            // Only Duration and Delay leaves add values, and only operator nodes recurse. Every
            // other kind adds nothing. The Contains check keeps each threshold once, even if
            // several nodes share it.
            switch (scriptEvent.Id)
            {
                case SequenceKind.Duration:
                    if (!this.durations.Contains(scriptEvent.Miliseconds))
                    {
                        this.durations.Add(scriptEvent.Miliseconds);
                    }
                    break;

                case SequenceKind.Delay:
                    if (!this.delays.Contains(scriptEvent.Miliseconds))
                    {
                        this.delays.Add(scriptEvent.Miliseconds);
                    }
                    break;

                case SequenceKind.And:
                case SequenceKind.Or:
                    this.CollectTimes(scriptEvent.First);
                    this.CollectTimes(scriptEvent.Second);
                    break;

                case SequenceKind.Not:
                    this.CollectTimes(scriptEvent.First);
                    break;
            }
        }

        /// <summary>
        /// Returns the time until the next duration threshold after elapsed. For example, with
        /// durations {100, 500} and elapsed 200, it returns 300. Once every threshold has passed,
        /// it returns at most 50 so that polling continues. With no durations it returns
        /// int.MaxValue.
        /// </summary>
        public int GetTimeUntilNextDuration(int elapsed)
        {
            if (this.durations.Count == 0) return int.MaxValue;
            int i;
            // Finds the first threshold strictly greater than elapsed, so a threshold equal to
            // elapsed counts as passed. For example, with durations {100, 500} and elapsed 100,
            // the scan stops at i = 1 and the method returns 400.
            for (i = 0; i < this.durations.Count; i++)
            {
                if (elapsed < this.durations[i])
                {
                    break;
                }
            }
            if (i == this.durations.Count)
            {
                // Every threshold has passed. With durations {30, 500} this returns 30, and with
                // {100, 500} it returns 50.
                return Math.Min(50, this.durations[0]);
            }
            return this.durations[i] - elapsed;
        }

        /// <summary>
        /// Same as the duration lookup, but returns int.MaxValue once all delays have passed, since
        /// a passed delay is never rechecked.
        /// </summary>
        public int GetTimeUntilNextDelay(int elapsed)
        {
            if (this.delays.Count == 0) return int.MaxValue;
            int i;
            // Same scan as for durations. With delays {200} and elapsed 150 the method returns 50.
            // With elapsed 200 the scan runs off the end and the method returns int.MaxValue.
            for (i = 0; i < this.delays.Count; i++)
            {
                if (elapsed < this.delays[i])
                {
                    break;
                }
            }
            if (i != this.delays.Count)
            {
                return this.delays[i] - elapsed;
            }
            return int.MaxValue;
        }

        public bool EvaluateEvents()
        {
            // Each node's Evaluate has already added or removed its own entry. This step records
            // only the tree's overall result.
            var flag = this.Events.Evaluate();
            this.Match.Success = flag;
            // On failure, all prompt and line flags and every recorded match are reset, so a
            // partial tree result never stays behind.
            if (!flag)
            {
                this.Match.IsPrompt = false;
                this.Match.IsLine = false;
                this.Match.ClearMatches();
            }
            return flag;
        }

        /// <summary>
        /// Forces the nodes of the given kind to match, then evaluates the tree. The result is also
        /// recorded as closed (Closed) or timed out (Timeout).
        /// </summary>
        public bool TryMatchEvent(SequenceKind kind)
        {
            // If no node of this kind exists, the tree is not evaluated at all. Success, IsClosed
            // and IsTimeout then keep their previous values.
            if (this.Events.MatchesKind(kind) == false) return false;
            var flag = this.EvaluateEvents();
            // Kinds other than Closed and Timeout have no flag of their own here.
            switch (kind)
            {
                case SequenceKind.Closed:
                    this.Match.IsClosed = flag;
                    break;

                case SequenceKind.Timeout:
                    this.Match.IsTimeout = flag;
                    break;
            }
            return flag;
        }

        #endregion

        #region Internal methods

        // internal methods

        internal void ValidateEvents()
        {
            // Re-runs every check against the current Console dimensions. An event that passed at
            // construction can therefore throw here if the screen has become smaller.
            this.Validate(this.Events.Data);
        }

        #endregion

        #region Private methods

        // private methods

        private void Validate(ScriptEvent scriptEvent)
        {
            // Any kind not listed here throws. Every new SequenceKind needs its own case.
            switch (scriptEvent.Id)
            {
                default:
                    throw new NotImplementedException(
                        string.Format(
                            "Forgotten implementation of validate for '{0}' ScriptEvent.",
                            scriptEvent.Id));

                // Operator nodes have nothing of their own to check, so only their children are
                // validated.
                case SequenceKind.And:
                case SequenceKind.Or:
                    this.Validate(scriptEvent.First);
                    this.Validate(scriptEvent.Second);
                    break;

                case SequenceKind.Not:
                    this.Validate(scriptEvent.First);
                    break;

                // Only requires that a prompt regex was supplied. The pattern itself is not
                // inspected here.
                case SequenceKind.Prompt:
                    if (this.Prompt != null) break;
                    throw new TerminalException(TerminalExceptionStatus.UnclassifiableError, "Cannot perform operation, please specify the Prompt property first.");
                case SequenceKind.Regex:
                    // The check looks at the pattern's string form, so only an empty pattern is
                    // rejected here.
                    if (scriptEvent.Regex != null && scriptEvent.Regex.ToString().Length != 0) break;
                    throw new TerminalException(TerminalExceptionStatus.UnclassifiableError, "Regex must not be null or match empty string.");
                case SequenceKind.Step10:
                    // Y is bounded by Width (rows) and X by BottomMargin (columns), matching how
                    // the matcher uses these two values.
                    if (scriptEvent.Position.Y < this.Console.Width && scriptEvent.Position.X < this.Console.BottomMargin && scriptEvent.Position.Y >= 0 && scriptEvent.Position.X >= 0)
                    {
                        if (scriptEvent.Text != null && scriptEvent.Text.Length != 0) break;
                        throw new TerminalException(TerminalExceptionStatus.UnclassifiableError, "Text must not be null or empty.");
                    }
                    throw new TerminalException(TerminalExceptionStatus.UnclassifiableError, "Position of the text is outside of bounds of terminal screen.");
                case SequenceKind.Step11:
                    // The region must fit entirely inside the screen. For example, with
                    // BottomMargin 80, Position.X 70 and RegionSize.Width 20, the sum 90 is
                    // greater than 80, so the width check throws.
                    if (scriptEvent.Position.Y < this.Console.Width && scriptEvent.Position.X < this.Console.BottomMargin && scriptEvent.Position.Y >= 0 && scriptEvent.Position.X >= 0)
                    {
                        if (scriptEvent.Position.X + scriptEvent.RegionSize.Width > this.Console.BottomMargin) throw new TerminalException(TerminalExceptionStatus.UnclassifiableError, "Region exceeds the console width.");
                        if (scriptEvent.Position.Y + scriptEvent.RegionSize.Height > this.Console.Width) throw new TerminalException(TerminalExceptionStatus.UnclassifiableError, "Region exceeds the console height.");
                        if (scriptEvent.Text != null && scriptEvent.Text.Length != 0) break;
                        throw new TerminalException(TerminalExceptionStatus.UnclassifiableError, "Text must not be null or empty.");
                    }
                    throw new TerminalException(TerminalExceptionStatus.UnclassifiableError, "Position of the text is outside of bounds of terminal screen.");
                case SequenceKind.Text:
                case SequenceKind.Step9:
                case SequenceKind.Step12:
                    // Step9 needs only text because the matcher derives its region from the screen
                    // size. Text and Step12 search the pending text or the screen text, so they
                    // have no position to check.
                    if (scriptEvent.Text != null && scriptEvent.Text.Length != 0) break;
                    throw new TerminalException(TerminalExceptionStatus.UnclassifiableError, "Text must not be null or empty.");
                case SequenceKind.Delay:
                    // Zero is rejected along with negative values, so every collected delay is at
                    // least 1.
                    if (scriptEvent.Miliseconds <= 0)
                    {
                        throw new TerminalException(TerminalExceptionStatus.UnclassifiableError, "Delay must be greater than 0 miliseconds.");
                    }
                    break;

                // These kinds carry no parameters that could be invalid.
                case SequenceKind.Timeout:
                case SequenceKind.Line:
                case SequenceKind.Char:
                case SequenceKind.Closed:
                case SequenceKind.Step16:
                    break;

                case SequenceKind.Step17:
                    // Step17 compares the cursor with a single position, so only that position is
                    // bounds-checked.
                    if (scriptEvent.Position.Y < this.Console.Width && scriptEvent.Position.X < this.Console.BottomMargin && scriptEvent.Position.Y >= 0 && scriptEvent.Position.X >= 0) break;
                    throw new TerminalException(TerminalExceptionStatus.UnclassifiableError, "Position of the cursor is outside of bounds of terminal screen.");
                case SequenceKind.Step18:
                    // Step18 uses the same bounds checks as Step11 but needs no text, because it
                    // tests whether the cursor lies in the region.
                    if (scriptEvent.Position.Y < this.Console.Width && scriptEvent.Position.X < this.Console.BottomMargin && scriptEvent.Position.Y >= 0 && scriptEvent.Position.X >= 0)
                    {
                        if (scriptEvent.Position.X + scriptEvent.RegionSize.Width > this.Console.BottomMargin) throw new TerminalException(TerminalExceptionStatus.UnclassifiableError, "Region exceeds the console width.");
                        if (scriptEvent.Position.Y + scriptEvent.RegionSize.Height > this.Console.Width) throw new TerminalException(TerminalExceptionStatus.UnclassifiableError, "Region exceeds the console height.");
                        break;
                    }
                    throw new TerminalException(TerminalExceptionStatus.UnclassifiableError, "Position of the cursor is outside of bounds of terminal screen.");
                case SequenceKind.Duration:
                    // Like Delay, a duration must be positive to be collected as a threshold.
                    if (scriptEvent.Miliseconds <= 0)
                    {
                        throw new TerminalException(TerminalExceptionStatus.UnclassifiableError, "Duration time must be greater than 0 miliseconds.");
                    }
                    break;
            }
        }

        #endregion

    }

}
