// Stand-in for the licence check (the `Licensing` class the parts call, which stands nowhere in
// this tree). No key is made for it and nothing passes it: setting a key and verifying always
// refuse, as a licence check with no licence does.
using System;

namespace AlsaVia
{
    internal static class Licensing
    {
        internal static string Key
        {
            set { throw new InvalidOperationException("No licence key is installed for AlsaVia."); }
        }

        internal static void Verify()
        {
            throw new InvalidOperationException("No licence key is installed for AlsaVia.");
        }
    }
}
