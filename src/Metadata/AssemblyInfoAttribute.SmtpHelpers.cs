using System;

namespace Metadata
{
	/// <summary>
	/// Assembly descriptor attribute.
	/// </summary>
	class AssemblyInfoAttribute : Attribute
	{
		/// <summary>
		/// Creates the attribute with an arbitrary string.
		/// </summary>
		/// <param name="str">Arbitrary string that provides access
		/// to the information about the containing assembly.</param>
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
