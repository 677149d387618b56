/*
 * Attribute that takes a label string, though the constructor keeps nothing from it.
 */
using System;

namespace AlsaVia
{
	class LabelAttribute : System.Attribute
	{
		public LabelAttribute(string label)
		{
		}
	}
}
