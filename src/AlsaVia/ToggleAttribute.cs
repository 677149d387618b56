/*
 * Attribute that takes a boolean argument, though the constructor keeps nothing from it.
 */
using System;

namespace AlsaVia
{
	class ToggleAttribute : System.Attribute
	{
		public ToggleAttribute(bool value)
		{
		}
	}
}
