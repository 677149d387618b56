/*
 * Attribute taking a label string that its constructor discards, so it only marks.
 */
using System;

namespace AlsaVia
{
	class LabelAttribute:Attribute
	{
		public LabelAttribute(string label)
		{
		}
	}
}
