/*
 * SecurityBuffer is a sequential-layout native buffer descriptor made of a count, a buffer type
 * and a pointer; the constructor sets the count to 0.
 */
using System;

namespace AlsaVia.Security
{
    internal struct SecurityBuffer
    {
        private int count;

        private int bufferType;

        private IntPtr buffer;

        public SecurityBuffer(IntPtr pointer, int type)
        {
            count = 0;
            bufferType = type;
            buffer = pointer;
        }
    }
}
