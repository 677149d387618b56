/*
 * Callback that takes no arguments and returns nothing.
 */
namespace AlsaVia
{
    internal delegate void VoidCallback();
}
