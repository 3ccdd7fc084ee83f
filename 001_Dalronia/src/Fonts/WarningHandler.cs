/*
 * Routes warnings to a callback registered for the calling thread, or throws when no callback is
 * registered and the warning asks for it. One shared WarningHandler keeps a SortedList from thread
 * id to WarningCallback, guarded by a single lock. RegisterHandler adds the calling thread's
 * entry, and UnregisterHandler removes it and drops the shared instance once the list is empty.
 * RaiseWarning looks up the calling thread's callback and throws an Exception carrying the message
 * when that callback returns true.
 */
using System;
using System.Collections;
namespace Dalronia.Fonts
{
    internal class WarningEvent
    {
        /// <summary>
        /// Used only when the raising thread has no callback; a registered callback's return value
        /// decides instead and this flag is ignored.
        /// </summary>
        public bool ShouldThrow;
        public int Code = 0;
        public string Message;
        public WarningEvent(int code, string message, bool shouldThrow)
        {
            Code = code;
            Message = message;
            ShouldThrow = shouldThrow;
        }
    }
    internal class WarningHandler
    {
        private static WarningHandler instance;
        private static readonly object instanceLock = new object();
        /// <summary>
        /// Creates the shared instance on first use, under instanceLock. After UnregisterHandler
        /// clears it, the next call makes a fresh instance with an empty handler list.
        /// </summary>
        public static WarningHandler Instance()
        {
            lock (instanceLock)
            {
                if (instance != null)
                {
                    return instance;
                }
                return instance = new WarningHandler();
            }
        }
        public void RegisterHandler(WarningCallback callback)
        {
            int threadId = AppDomain.GetCurrentThreadId();
            lock (instanceLock)
            {
                // Keyed by thread id, so a second registration from the same thread replaces the
                // first.
                Instance().handlers[threadId] = callback;
            }
        }
        public void UnregisterHandler()
        {
            if (instance == null)
            {
                return;
            }
            int threadId = AppDomain.GetCurrentThreadId();
            lock (instanceLock)
            {
                Instance().handlers.Remove(threadId);
                if (Instance().handlers.Count == 0)
                {
                    instance = null;
                }
            }
        }
        public void RaiseWarning(WarningEvent warning)
        {
            int threadId = AppDomain.GetCurrentThreadId();
            bool found;
            WarningCallback callback = null;
            lock (instanceLock)
            {
                found = handlers.ContainsKey(threadId);
                if (found)
                {
                    // The callback is copied out under the lock and invoked after the lock is
                    // released, so other threads are not held up while it runs.
                    callback = handlers[threadId] as WarningCallback;
                }
            }
            if (found)
            {
                if (callback.Invoke(warning))
                {
                    throw new Exception(warning.Message);
                }
            }
            else if (warning.ShouldThrow)
            {
                throw new Exception(warning.Message);
            }
        }
        public void RaiseWarning(int code, string message, bool shouldThrow)
        {
            RaiseWarning(new WarningEvent(code, message, shouldThrow));
        }
        private SortedList handlers = new SortedList();
        private WarningHandler()
        {
        }
    }
}
