/*
 * Attribute taking a string value in its constructor; the value is not stored.
 */
using System;

namespace AlsaVia
{
	/// <exclude/>
	class LabelAttribute : Attribute
	{
		public LabelAttribute(string value)
		{
		}
	}
}
