/*
 * Records how a script wait on a terminal ended: flags for the kind of ending, and one
 * ScriptMatchInfo entry per matched ScriptEvent. Entries compare by their event alone. Lookups
 * therefore build a probe entry with an empty point and a null regex match, and List.Contains
 * finds the stored entry through it. AddMatch and RemoveMatch keep at most one entry per event;
 * the collection's own Add does not check for duplicates.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace AlsaVia.TerminalEmulation
{
	/// <summary>
	/// Success and the Is* flags are separate booleans set by internal callers; nothing here keeps
	/// them consistent with MatchedEvents or with each other.
	/// </summary>
	public class ScriptMatch
	{
		#region Fields & Properties, Constructor
		/// <summary>
		/// Entries stay in insertion order, so every Find-based lookup returns the earliest added
		/// entry that fits.
		/// </summary>
		private ScriptMatchCollection matchedEvents;
		private bool success;
		private bool isTimeout;
		private bool isPrompt;
		private bool isClosed;
		private bool isLine;

		internal ScriptMatch()
		{
			this.matchedEvents = new ScriptMatchCollection();
		}
		#endregion

		public bool Success
		{
            get {
            	return this.success;
            }
			internal set
			{
				this.success = value;
			}
		}
		public bool IsTimeout {
			get {
				return this.isTimeout;
			}
			internal set {
				this.isTimeout = value;
			}
		}
		public bool IsPrompt {
			get {
				return this.isPrompt;
			}
			internal set {
				this.isPrompt = value;
			}
		}
		public bool IsClosed {
			get {
				return this.isClosed;
			}
			internal set {
				this.isClosed = value;
			}
		}
		public bool IsLine {
			get {
				return this.isLine;
			}
			internal set {
				this.isLine = value;
			}
		}
		/// <summary>
		/// Returns the stored collection itself rather than a copy; its IsReadOnly reports false.
		/// </summary>
		public ICollection<ScriptMatchInfo> MatchedEvents {
			get {
				return this.matchedEvents;
			}
		}
		/// <summary>
		/// Returns the first entry whose event Tag is non-null and equal to tag by Tag.Equals, or
		/// null when none fits; events without a tag are skipped.
		/// </summary>
		public ScriptMatchInfo GetMatchInfoByTag(object tag)
		{
			return this.matchedEvents.FindMatch(scriptMatchInfo => (scriptMatchInfo.MatchedScriptEvent.Tag != null && scriptMatchInfo.MatchedScriptEvent.Tag.Equals(tag)));
		}
		/// <summary>
		/// ContainsEvent throws for a null event, and the method returns null when no entry holds
		/// the event; otherwise Find returns the stored entry with its real position and match.
		/// </summary>
		public ScriptMatchInfo GetMatchInfoByEvent(ScriptEvent scriptEvent)
		{
			if(!this.matchedEvents.ContainsEvent(scriptEvent))
			{
				return null;
			}
			return this.matchedEvents.FindMatch(scriptMatchInfo => (scriptMatchInfo.MatchedScriptEvent.Equals(scriptEvent)));
		}
		public bool IsEventMatched(ScriptEvent scriptEvent)
		{
			if(scriptEvent == null)
			{
				throw new ArgumentNullException("events");
			}
			return this.matchedEvents.ContainsEvent(scriptEvent);
		}
		public bool IsTagMatched(object tag)
		{
			if(tag == null)
			{
				throw new ArgumentNullException("tag");
			}
			ScriptMatchInfo scriptMatchInfo = this.matchedEvents.FindMatch(sMatchInfo => (sMatchInfo.MatchedScriptEvent.Tag != null && sMatchInfo.MatchedScriptEvent.Tag.Equals(tag)));
			return (scriptMatchInfo != null);
		}
		
		/// <summary>
		/// If an entry for the same event already exists, the new position and match are dropped
		/// and the first recorded ones stay.
		/// </summary>
		internal void AddMatch(ScriptEvent scriptEvent, Point position, Match match)
		{
			ScriptMatchInfo scriptMatchInfo = new ScriptMatchInfo(scriptEvent, position, match);
			if(!this.matchedEvents.Contains(scriptMatchInfo))
			{
				this.matchedEvents.Add(scriptMatchInfo);
			}
		}

		/// <summary>
		/// Removes the entries for the First and Second sub-events before the event's own entry, so
		/// a composite event clears its parts too. The recursion stops at null sub-events.
		/// </summary>
		internal void RemoveMatch(ScriptEvent scriptEvent)
		{
			if(scriptEvent == null)
			{
				return;
			}
			RemoveMatch(scriptEvent.First);
			RemoveMatch(scriptEvent.Second);
			ScriptMatchInfo scriptMatchInfo = new ScriptMatchInfo(scriptEvent, new Point(), null);
			if(this.matchedEvents.Contains(scriptMatchInfo))
			{
				this.matchedEvents.Remove(scriptMatchInfo);
			}
		}
		
		internal void ClearMatches()
		{
			this.matchedEvents.Clear();
		}
	}

	/// <summary>
	/// List-backed collection that rejects null items but accepts duplicates in Add; its Contains
	/// and Remove rely on ScriptMatchInfo equality by event.
	/// </summary>
	internal class ScriptMatchCollection: ICollection<ScriptMatchInfo>
	{
		private readonly List<ScriptMatchInfo> list;
        internal ScriptMatchCollection()
		{
			this.list = new List<ScriptMatchInfo>();
		}

        public int Count
		{
			get
			{
				return this.list.Count;
			}
		}

        public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

        public ScriptMatchInfo FindMatch(Predicate<ScriptMatchInfo> predicate)
        {
        	return this.list.Find(predicate);
        }
        
        public void Add(ScriptMatchInfo item)
		{
        	if(item == null)
        	{
        		throw new ArgumentNullException("item");
        	}
        	this.list.Add(item);
		}

        public void Clear()
		{
			this.list.Clear();
		}

        /// <summary>
        /// The probe entry matches any stored entry for the same event, whatever its position or
        /// match.
        /// </summary>
        public bool ContainsEvent(ScriptEvent scriptEvent)
        {
        	if(scriptEvent == null)
        	{
        		throw new ArgumentNullException("scriptEvent");
        	}
        	ScriptMatchInfo scriptMatchInfo = new ScriptMatchInfo(scriptEvent, new Point(), null);
        	return this.list.Contains(scriptMatchInfo);
        }
        
        public bool Contains(ScriptMatchInfo item)
		{
        	if(item == null)
        	{
        		throw new ArgumentNullException("item");
        	}
        	return this.list.Contains(item);
		}

        public bool Remove(ScriptMatchInfo item)
		{
        	if(item == null)
        	{
        		throw new ArgumentNullException("item");
        	}
			return this.list.Remove(item); 
		}

        /// <summary>
        /// For example, with 3 entries, an array of length 5 and arrayIndex 3, 3 + 3 = 6 exceeds 5,
        /// so ArgumentException is thrown before any copying.
        /// </summary>
        public void CopyTo(ScriptMatchInfo[] array, int arrayIndex)
		{
        	if(array == null)
        	{
        		throw new ArgumentNullException("array", "Array is null.");
        	}
        	if(arrayIndex < 0)
        	{
        		throw new ArgumentOutOfRangeException("arrayIndex", "ArrayIndex is less than 0.");
        	}            	
        	if(arrayIndex + this.Count > array.Length)
        	{
        		throw new ArgumentException("The number of elements in the source System.Collections.Generic.ICollection<ScriptMatchInfo>is greater than the available space from arrayIndex to the end of the destinationarray.");            		
        	}
        	this.list.CopyTo(array, arrayIndex);
		}

        public IEnumerator<ScriptMatchInfo> GetEnumerator()
		{
			return this.list.GetEnumerator();
		}

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
        	return this.GetEnumerator();
		}
	}
}
