/*
 * Declares an empty marker attribute and a parameterless callback delegate that returns nothing.
 */
using System;

namespace AlsaVia
{
	internal class MarkerAttribute : Attribute
	{
		public MarkerAttribute()
			: base()
		{
		}
	}

	internal delegate void Callback();
}
