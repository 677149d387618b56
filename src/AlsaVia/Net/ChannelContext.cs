/*
 * Carries per-channel bookkeeping: a numeric id, an activity flag, an owning AsyncEventDispatcher
 * and a caller-supplied context object that is fixed at construction. Ids come from one counter
 * shared by every instance, while the flag, the owner and even the id stay writable afterwards.
 */
using AlsaVia.FileSystem;
using AlsaVia.Threading;
using System.Threading;

namespace AlsaVia.Net
{
    internal class ChannelContext
    {
        private AsyncEventDispatcher owner;
        private bool isActive;
        private readonly object context;
        private int id;
        private static int lastId;

        public ChannelContext(object context)
        {
            // Interlocked.Increment keeps ids distinct when instances are built on several threads
            // at once; the first id handed out is 1.
            this.id = Interlocked.Increment(ref lastId);
            this.context = context;
        }

        public int Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        public bool IsActive
        {
            get
            {
                return this.isActive;
            }
            set
            {
                this.isActive = value;
            }
        }

        public object Context
        {
            get
            {
                return this.context;
            }
        }

        public AsyncEventDispatcher Owner
        {
            get
            {
                return this.owner;
            }
            set
            {
                this.owner = value;
            }
        }
    }
}
