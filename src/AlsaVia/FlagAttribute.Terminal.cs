/*
 * Attribute whose constructor accepts a boolean but keeps nothing from it.
 */
using System;

namespace AlsaVia
{
	/// <exclude/>
	class FlagAttribute : Attribute
	{
		public FlagAttribute(bool value)
		{
		}
	}
}
