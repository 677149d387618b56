using System;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;

namespace AlsaVia.TerminalEmulation
{
	/// <summary>
	/// An event Scripting waits for: text, a regular expression, the prompt, a line, a character,
	/// a delay or duration, a closed channel or a timeout, or And/Or/Not of other events.
	/// The kinds are numbered as ScriptEventMatcher and ScriptRunContext evaluate them.
	/// </summary>
	public class ScriptEvent
	{
		private static readonly ScriptEvent prompt = new ScriptEvent(SequenceKind.Prompt) { First = new ScriptEvent(SequenceKind.Prompt) };
		private static readonly ScriptEvent line = new ScriptEvent(SequenceKind.Line);
		private static readonly ScriptEvent character = new ScriptEvent(SequenceKind.Char);
		private static readonly ScriptEvent closed = new ScriptEvent(SequenceKind.Closed);
		private static readonly ScriptEvent timeout = new ScriptEvent(SequenceKind.Timeout);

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
			return new ScriptEvent(SequenceKind.Text) { Text = text };
		}

		/// <summary>A match of the regular expression in the received data.</summary>
		public static ScriptEvent FromRegex(Regex regex)
		{
			return new ScriptEvent(SequenceKind.Regex) { Regex = regex };
		}

		/// <summary>No data for the given milliseconds.</summary>
		public static ScriptEvent Delay(int milliseconds)
		{
			return new ScriptEvent(SequenceKind.Delay) { Miliseconds = milliseconds };
		}

		/// <summary>The given milliseconds since the wait began.</summary>
		public static ScriptEvent Duration(int milliseconds)
		{
			return new ScriptEvent(SequenceKind.Duration) { Miliseconds = milliseconds };
		}

		public static ScriptEvent And(ScriptEvent first, ScriptEvent second)
		{
			return Combine(SequenceKind.And, first, second);
		}

		public static ScriptEvent Or(ScriptEvent first, ScriptEvent second)
		{
			return Combine(SequenceKind.Or, first, second);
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
			return new ScriptEvent(SequenceKind.Not) { First = scriptEvent };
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
				case SequenceKind.And: return "And(" + First.ToLogString(currentPrompt, currentTimeout) + ", " + Second.ToLogString(currentPrompt, currentTimeout) + ")";
				case SequenceKind.Or: return "Or(" + First.ToLogString(currentPrompt, currentTimeout) + ", " + Second.ToLogString(currentPrompt, currentTimeout) + ")";
				case SequenceKind.Not: return "Not(" + First.ToLogString(currentPrompt, currentTimeout) + ")";
				case SequenceKind.Closed: return "Closed";
				case SequenceKind.Prompt: return "Prompt('" + currentPrompt + "')";
				case SequenceKind.Line: return "Line";
				case SequenceKind.Text: return "FromString('" + Text + "')";
				case SequenceKind.Regex: return "FromRegex('" + Regex + "')";
				case SequenceKind.Char: return "Char";
				case SequenceKind.Timeout: return string.Format(CultureInfo.InvariantCulture, "Timeout({0} ms)", currentTimeout);
				case SequenceKind.Delay: return string.Format(CultureInfo.InvariantCulture, "Delay({0} ms)", Miliseconds);
				case SequenceKind.Duration: return string.Format(CultureInfo.InvariantCulture, "Duration({0} ms)", Miliseconds);
				default: return Id.ToString();
			}
		}
	}
}
