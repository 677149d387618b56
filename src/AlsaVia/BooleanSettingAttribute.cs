/*
 * Attribute that takes a boolean argument but keeps nothing from it.
 */
namespace AlsaVia
{
    internal class BooleanSettingAttribute : System.Attribute
    {
        public BooleanSettingAttribute(bool value)
        {
        }
    }
}
