/*
 * Parameterless attribute carrying no data of its own.
 */
using System;

namespace AlsaVia
{
	/// <exclude/>
	class MarkerAttribute : Attribute
	{
		public MarkerAttribute()
		{
		}
	}
}
