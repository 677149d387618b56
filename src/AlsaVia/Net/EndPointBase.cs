/*
 * Abstract base type, with no members, for endpoint classes.
 */
namespace AlsaVia.Net
{
    internal abstract class EndPointBase
    {
        protected EndPointBase()
        {
        }
    }
}
