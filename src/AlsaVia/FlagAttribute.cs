/*
 * Attribute taking a boolean that its constructor discards, so it only marks.
 */
using System;

namespace AlsaVia
{
	class FlagAttribute:Attribute
	{
		public FlagAttribute(bool value)
		{
		}
	}
}
