/*
 * Holds per-id probe state: a lock object plus the time and outcome of the last connection check,
 * starting at DateTime.MinValue and false so the first elapsed-time check sees a very large gap.
 */
using System;

namespace WelroDex
{
    public class SessionDataHolder
    {
        protected string id;
        protected object locker;
        protected DateTime lastSessionConnect;
        protected bool lastSessionConnectStatus;

        public string ID
        {
            get { return this.id; }
        }

        public object Locker
        {
            get { return this.locker; }
        }

        public DateTime LastSessionConnect
        {
            get { return this.lastSessionConnect; }
            set { this.lastSessionConnect = value; }
        }

        public bool LastSessionConnectStatus
        {
            get { return this.lastSessionConnectStatus; }
            set { this.lastSessionConnectStatus = value; }
        }

        public SessionDataHolder(string id)
        {
            this.id = id;
            // Each holder has its own lock, so callers sharing a holder serialize their checks.
            this.locker = new object();
            this.lastSessionConnect = DateTime.MinValue;
            this.lastSessionConnectStatus = false;
        }

        /// <summary>
        /// Holders match only by equal, non-blank ids; a holder with a blank id is never equal to
        /// anything, not even to itself.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is SessionDataHolder) || string.IsNullOrWhiteSpace(((SessionDataHolder)obj).id) || string.IsNullOrWhiteSpace(this.id))
                return false;

            return this.id.Equals(((SessionDataHolder)obj).id);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
