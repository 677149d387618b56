/*
 * A queue of objects that carries its own Tag, a new object made per instance, so queues can be
 * told apart by reference.
 */
using System.Collections.Generic;

namespace AlsaVia
{
	internal class TaggedQueue : Queue<object>
	{
		#region Fields, constructors, interface implementation and events

		private readonly object tag;

		public TaggedQueue()
			: base()
		{
			this.tag = new object();
		}

		#endregion Fields, constructors, interface implementation and events

		#region Properties

		public object Tag
		{
			get
			{ return this.tag; }
		}

		#endregion Properties
	}
}
