/*
 * Holds one matched script event together with the screen position and regex Match where it
 * matched. The event is required; the other two may be empty or null. Equality and the hash code
 * use only the event, so ScriptMatch can find or remove an entry with a probe carrying any
 * position and match.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;

namespace AlsaVia.TerminalEmulation
{
	public class ScriptMatchInfo
	{
		private ScriptEvent matchedEvent;
		private Point position;
		private Match match;
		
		internal ScriptMatchInfo(ScriptEvent scriptMatch, Point position, Match match)
		{
			if(scriptMatch == null)
			{
				throw new ArgumentNullException("scriptMatch");
			}			
			this.MatchedScriptEvent = scriptMatch;
			this.Position = position;
			this.MatchedRegex = match;
		}

		public ScriptEvent MatchedScriptEvent {
			get {
				return matchedEvent;
			}
			private set {
				matchedEvent = value;
			}
		}
		public Point Position {
			get {
				return position;
			}
			private set {
				position = value;
			}
		}
		public Match MatchedRegex {
			get {
				return match;
			}
			private set {
				match = value;
			}
		}
		
		/// <summary>
		/// Returns false for null or non-ScriptMatchInfo arguments; two entries for the same event
		/// at different positions compare equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if(obj == null)
			{
				return false;
			}
			ScriptMatchInfo matchInfo = obj as ScriptMatchInfo;
			if(matchInfo == null)
			{
				return false;
			}
			return this.MatchedScriptEvent.Equals(matchInfo.MatchedScriptEvent);
		}
		
		public override int GetHashCode()
		{
			return this.MatchedScriptEvent.GetHashCode();
		}
	}
}
