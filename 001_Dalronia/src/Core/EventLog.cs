using System.Collections;

namespace Dalronia.Core
{
    /// <summary>
    /// Log of coded entries.
    /// </summary>
    internal class EventLog
    {
        /// <summary>
        /// Log of coded entries, each decoded through the supplied decoder.
        /// </summary>
        public const int UnsetId = -1;
        public const int ErrorId = -1001;

        protected IIndexedAccess decoder;

        protected System.Collections.ArrayList entries;

        /// <summary>
        /// Setting up the data.
        /// </summary>
        /// <param name="decoder">Entry decoder.</param>
        public EventLog(IIndexedAccess decoder)
        {
            // A null decoder is replaced by one that returns the code itself.
            if (decoder != null)
            {
                this.decoder = decoder;
            }
            else
            {
                this.decoder = new DefaultLogDecoder();
            }

            //create an arraylist
            this.entries = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Log a position.
        /// </summary>
        /// <param name="pos">Position.</param>
        /// <param name="obj">Value.</param>
        public void Log(int pos, object obj)
        {
            LogEntry gsSlot = new LogEntry(pos, obj);

            // The decoder records the entry before it is stored.
            decoder.Record(gsSlot);
            entries.Add(gsSlot);
        }

        /// <summary>
        /// Log a position.
        /// </summary>
        /// <param name="pos">Position.</param>
        public void Log(int pos)
        {
            Log(pos, null);
        }

        /// <summary>
        /// Get entry count.
        /// </summary>
        public int Count
        {
            get { return entries.Count; }
        }

        /// <summary>
        /// Get a log entry.
        /// </summary>
        /// <param name="position">Position.</param>
        public LogEntry GetEntry(int position)
        {
            // ArrayList throws on an index outside 0 to Count - 1.
            return (LogEntry)entries[position];
        }

        /// <summary>
        /// Get a decoded value.
        /// </summary>
        public object GetDecodedEntry(int position)
        {
            return decoder.Decode((LogEntry)entries[position]);
        }

        public override string ToString()
        {
            string result = "";
            // One decoded entry per line, ending with a newline. An empty log gives an empty
            // string.
            for (int i = 0; i < entries.Count; i++)
                if (entries[i] is LogEntry)
                {
                    LogEntry s = (LogEntry)entries[i];
                    result += decoder.Decode(s) + "\n";
                }
            return result;
        }

        /// <summary>
        /// Enumerate log by entries.
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            return entries.GetEnumerator();
        }

        public IIndexedAccess Decoder
        {
            get { return decoder; }
        }
    }

    /// <summary>
    /// Log entry.
    /// </summary>
    internal class LogEntry
    {
        protected int code;

        protected object m_obj;

        public LogEntry(int position, object obj)
        {
            code = position;
            m_obj = obj;
        }

        public LogEntry(int position)
        {
            code = position;
            m_obj = null;
        }

        public int Code
        {
            get { return code; }
        }
        public object Value
        {
            get { return m_obj; }
        }
    }

    /// <summary>
    /// Default log entry decoder.
    /// </summary>
    internal class DefaultLogDecoder : IIndexedAccess
    {
        /// <summary>
        /// Returns the code boxed as an int. Recording does nothing.
        /// </summary>
        public object Decode(int position)
        {
            return position;
        }
        public object Decode(LogEntry s)
        {
            return Decode(s.Code);
        }
        public void Record(int position) { }
        public void Record(LogEntry s) { }
    }
}
