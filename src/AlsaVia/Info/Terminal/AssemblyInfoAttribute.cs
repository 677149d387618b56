/*
 * Attribute whose constructor accepts a string but keeps nothing from it.
 */
namespace AlsaVia.Info.Terminal
{
	class AssemblyInfoAttribute : System.Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
