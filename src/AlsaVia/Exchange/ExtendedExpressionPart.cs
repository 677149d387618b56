/*
 * TypedExpressionPart variant adding an untyped argument and an AliasEntry reference; value types
 * stored in Argument are boxed.
 */
namespace AlsaVia.Exchange
{
    internal class ExtendedExpressionPart : TypedExpressionPart
    {
        public object Argument;
        public AliasEntry Reference;
    }
}
