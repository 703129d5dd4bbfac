// Stand-in for OpenSource.UPnP's lifetime monitor: tells when an object's time is up.
using System;
using System.Collections.Generic;
using System.Threading;

namespace OpenSource.UPnP
{
    public class LifeTimeMonitor
    {
        public delegate void LifeTimeHandler(LifeTimeMonitor sender, object obj);

        public event LifeTimeHandler OnExpired;

        private readonly Dictionary<object, Timer> timers = new Dictionary<object, Timer>();

        /// <summary>Raises OnExpired for obj after seconds, unless it is added again or removed first.</summary>
        public void Add(object obj, int seconds)
        {
            lock (timers)
            {
                Remove(obj);
                timers[obj] = new Timer(state =>
                {
                    lock (timers)
                    {
                        if (!timers.Remove(obj))
                            return;
                    }
                    OnExpired?.Invoke(this, obj);
                }, null, seconds * 1000, Timeout.Infinite);
            }
        }

        public void Remove(object obj)
        {
            lock (timers)
            {
                Timer timer;
                if (timers.TryGetValue(obj, out timer))
                {
                    timer.Dispose();
                    timers.Remove(obj);
                }
            }
        }
    }
}
