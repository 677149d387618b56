/*
 * Attribute whose constructor takes a single string label argument.
 */
namespace AlsaVia
{
	internal class LabelAttribute : System.Attribute
	{
		public LabelAttribute(string label)
		{
		}
	}
}
