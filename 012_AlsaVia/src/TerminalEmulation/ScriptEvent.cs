using System;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;

namespace AlsaVia.TerminalEmulation
{
	/// <summary>
	/// An event Scripting waits for: text, a regular expression, the prompt, a line, a character,
	/// a delay or duration, a closed channel or a timeout, or And/Or/Not of other events.
	/// The kinds are numbered as ScriptEventMatcher and ScriptRunContext evaluate them: Step1 And,
	/// Step2 Or, Step3 Not, Step4 Timeout, Step5 prompt, Step6 line, Step7 text, Step8 regex,
	/// Step13 character, Step14 Closed, Step15 Delay, Step19 Duration.
	/// </summary>
	public class ScriptEvent
	{
		private static readonly ScriptEvent prompt = new ScriptEvent(SequenceKind.Step5) { First = new ScriptEvent(SequenceKind.Step5) };
		private static readonly ScriptEvent line = new ScriptEvent(SequenceKind.Step6);
		private static readonly ScriptEvent character = new ScriptEvent(SequenceKind.Step13);
		private static readonly ScriptEvent closed = new ScriptEvent(SequenceKind.Step14);
		private static readonly ScriptEvent timeout = new ScriptEvent(SequenceKind.Step4);

		private ScriptEvent(SequenceKind id)
		{
			Id = id;
		}

		internal SequenceKind Id { get; private set; }
		internal ScriptEvent First { get; private set; }
		internal ScriptEvent Second { get; private set; }
		internal string Text { get; private set; }
		internal Regex Regex { get; private set; }
		internal Point Position { get; set; }
		internal Size RegionSize { get; set; }
		internal int Miliseconds { get; private set; }
		internal ToggleFlags Options { get; set; }

		/// <summary>
		/// A value of the caller's to tell matched events apart (ScriptMatch.IsTagMatched).
		/// </summary>
		public object Tag { get; set; }

		/// <summary>The prompt (Scripting.Prompt) at the end of the received data.</summary>
		public static ScriptEvent Prompt { get { return prompt; } }

		/// <summary>A complete line received.</summary>
		public static ScriptEvent Line { get { return line; } }

		/// <summary>Any character received.</summary>
		public static ScriptEvent Char { get { return character; } }

		/// <summary>The channel was closed.</summary>
		public static ScriptEvent Closed { get { return closed; } }

		/// <summary>The wait timed out.</summary>
		public static ScriptEvent Timeout { get { return timeout; } }

		/// <summary>The text received.</summary>
		public static ScriptEvent FromString(string text)
		{
			return new ScriptEvent(SequenceKind.Step7) { Text = text };
		}

		/// <summary>A match of the regular expression in the received data.</summary>
		public static ScriptEvent FromRegex(Regex regex)
		{
			return new ScriptEvent(SequenceKind.Step8) { Regex = regex };
		}

		/// <summary>No data for the given milliseconds.</summary>
		public static ScriptEvent Delay(int milliseconds)
		{
			return new ScriptEvent(SequenceKind.Step15) { Miliseconds = milliseconds };
		}

		/// <summary>The given milliseconds since the wait began.</summary>
		public static ScriptEvent Duration(int milliseconds)
		{
			return new ScriptEvent(SequenceKind.Step19) { Miliseconds = milliseconds };
		}

		public static ScriptEvent And(ScriptEvent first, ScriptEvent second)
		{
			return Combine(SequenceKind.Step1, first, second);
		}

		public static ScriptEvent Or(ScriptEvent first, ScriptEvent second)
		{
			return Combine(SequenceKind.Step2, first, second);
		}

		public static ScriptEvent Or(params ScriptEvent[] events)
		{
			if (events == null || events.Length == 0)
				throw new ArgumentException("At least one event is required.", "events");
			ScriptEvent result = events[0];
			for (int i = 1; i < events.Length; i++)
				result = Or(result, events[i]);
			return result;
		}

		public static ScriptEvent Not(ScriptEvent scriptEvent)
		{
			if (scriptEvent == null)
				throw new ArgumentNullException("scriptEvent");
			return new ScriptEvent(SequenceKind.Step3) { First = scriptEvent };
		}

		private static ScriptEvent Combine(SequenceKind id, ScriptEvent first, ScriptEvent second)
		{
			if (first == null)
				throw new ArgumentNullException("first");
			if (second == null)
				throw new ArgumentNullException("second");
			return new ScriptEvent(id) { First = first, Second = second };
		}

		internal string ToLogString(string currentPrompt, int currentTimeout)
		{
			switch (Id)
			{
				case SequenceKind.Step1: return "And(" + First.ToLogString(currentPrompt, currentTimeout) + ", " + Second.ToLogString(currentPrompt, currentTimeout) + ")";
				case SequenceKind.Step2: return "Or(" + First.ToLogString(currentPrompt, currentTimeout) + ", " + Second.ToLogString(currentPrompt, currentTimeout) + ")";
				case SequenceKind.Step3: return "Not(" + First.ToLogString(currentPrompt, currentTimeout) + ")";
				case SequenceKind.Step14: return "Closed";
				case SequenceKind.Step5: return "Prompt('" + currentPrompt + "')";
				case SequenceKind.Step6: return "Line";
				case SequenceKind.Step7: return "FromString('" + Text + "')";
				case SequenceKind.Step8: return "FromRegex('" + Regex + "')";
				case SequenceKind.Step13: return "Char";
				case SequenceKind.Step4: return string.Format(CultureInfo.InvariantCulture, "Timeout({0} ms)", currentTimeout);
				case SequenceKind.Step15: return string.Format(CultureInfo.InvariantCulture, "Delay({0} ms)", Miliseconds);
				case SequenceKind.Step19: return string.Format(CultureInfo.InvariantCulture, "Duration({0} ms)", Miliseconds);
				default: return Id.ToString();
			}
		}
	}
}
