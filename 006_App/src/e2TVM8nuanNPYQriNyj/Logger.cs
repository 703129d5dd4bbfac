using System;
using System.Collections.Generic;
using System.Threading;

namespace e2TVM8nuanNPYQriNyj
{
    /// <summary>
    /// Something that loads itself (a plug-in file, a script) and reports how that went. The
    /// loaders of plug-ins live in the settings program's domain while their sandboxes raise
    /// events, so they are remoted.
    /// </summary>
    internal abstract class Logger<T> : MarshalByRefObject where T : Logger<T>
    {
        /// <summary>
        /// The outcome of a load. The loaders and the plug-in list name it differently: a plug-in
        /// that loaded is listed, a disabled one is listed too so it can be switched on again, a
        /// failed one is an error, and one already known bad (quarantined, or not to be loaded) is
        /// invalid.
        /// </summary>
        internal enum LogLevel
        {
            Loaded,
            Reloaded,
            Error,
            Incompatible,
            Invalid,
            Success = Loaded,
            Disabled = Reloaded,
            Failed = Error,
            Exist = Invalid,
            Skipped = Invalid
        }

        internal delegate void LogHandler(string message);

        internal delegate void LoadCompleteHandler(Logger<T> item, Exception exception);

        internal static LogHandler Log = delegate { };

        private LogLevel state;

        public event LoadCompleteHandler OnLoadComplete;

        public abstract void Load();

        /// <summary>Every load of a batch starts afresh; the base keeps nothing between batches.</summary>
        internal static void Reset()
        {
        }

        internal static void LoadItem(Logger<T> item)
        {
            item.Load();
        }

        /// <summary>
        /// Loads the items side by side and returns when all are done or the time is up, so the
        /// caller reads their results straight after.
        /// </summary>
        internal static void LoadItems(List<Logger<T>> items, int timeoutSeconds)
        {
            List<Thread> threads = new List<Thread>();
            foreach (Logger<T> item in items)
            {
                Thread thread = new Thread(item.Load);
                thread.IsBackground = true;
                thread.Start();
                threads.Add(thread);
            }
            DateTime deadline = DateTime.Now.AddSeconds(timeoutSeconds);
            foreach (Thread thread in threads)
            {
                TimeSpan left = deadline - DateTime.Now;
                if (left <= TimeSpan.Zero || !thread.Join(left))
                {
                    Log("Loading timed out after " + timeoutSeconds + " s");
                    return;
                }
            }
        }

        internal void SetState(LogLevel level, Exception exception)
        {
            state = level;
            if (OnLoadComplete != null)
            {
                OnLoadComplete(this, exception);
            }
        }

        internal LogLevel GetState()
        {
            return state;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
