/*
 * Wraps one AliasEntry in a field named Message; CreateActionRequest has a field of the same type
 * and name.
 */
namespace AlsaVia.Exchange
{
    internal class ItemHolder
    {
        public AliasEntry Message;
    }
}
