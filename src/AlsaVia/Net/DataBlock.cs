/*
 * Wraps a byte array; Data returns the same array reference given to the constructor.
 */
namespace AlsaVia.Net
{
    internal class DataBlock
    {
        public DataBlock(byte[] data)
        {
            _data = data;
        }

        public byte[] Data
        {
            get
            {
                return _data;
            }
        }

        private byte[] _data;
    }
}
