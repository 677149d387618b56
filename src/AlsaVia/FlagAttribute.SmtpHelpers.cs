/*
 * Attribute whose constructor takes a single boolean argument.
 */
namespace AlsaVia
{
	internal class FlagAttribute : System.Attribute
	{
		public FlagAttribute(bool flag)
		{
		}
	}
}
