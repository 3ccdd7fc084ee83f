/*
 * Holds a mutable record of integer fields, a dirty flag and a StateTag, with one method that
 * overwrites an instance from another and one that builds an array of fresh instances. The first
 * eight values sit in private fields behind read-write properties. The rest are internal fields
 * read and written directly; limit is also exposed through a getter-only Limit.
 */
namespace App.State {
    using System;

    internal class Snapshot {
        private int index;
        private int offset;
        private int length;
        private int depth;
        private int flags;
        private int mode;
        private int level;
        private int priority;

        internal int Cursor; 
        internal int Capacity;  
        internal int limit; 
        internal int Total; 
        internal bool IsDirty;
        internal int Min;
        internal int Max; 
        internal int Start;
        internal int End; 
        internal int Step;
        internal int Count;

        /// <summary>
        /// Every new Snapshot starts with no tag until one is assigned or copied in.
        /// </summary>
        internal StateTag Tag = null;

        internal Snapshot() {}

        /// <summary>
        /// Overwrites all twenty fields with the values in other, leaving this instance equal field
        /// for field; a null other throws NullReferenceException on the first read.
        /// </summary>
        internal void CopyFrom(Snapshot other) {
            index = other.index;
            offset = other.offset;
            length = other.length;
            depth = other.depth;
            flags = other.flags;
            mode = other.mode;
            level = other.level;
            priority = other.priority;
            Cursor = other.Cursor;
            Capacity = other.Capacity;
            limit = other.limit;
            Total = other.Total;
            IsDirty = other.IsDirty;
            Min = other.Min;
            Max = other.Max;
            Start = other.Start;
            End = other.End;
            Step = other.Step;
            Count = other.Count;
            Tag = other.Tag;
        }

        public int Index {
            get { return index; }
            set { index = value; }
        }

        public int Offset {
            get { return offset; }
            set { offset = value; }
        }

        public int Length {
            get { return length; }
            set { length = value; }
        }

        public int Depth {
            get { return depth; }
            set { depth = value; }
        }

        public int Flags {
            get { return flags; }
            set { flags = value; }
        }

        public int Mode {
            get { return mode; }
            set { mode = value; }
        }

        public int Level {
            get { return level; }
            set { level = value; }
        }

        public int Priority {
            get { return priority; }
            set { priority = value; }
        }

        /// <summary>
        /// Gives only a getter, though code in the same assembly can still set the internal limit
        /// field.
        /// </summary>
        public int Limit {
            get { return limit; }
        }

        /// <summary>
        /// A negative length throws before allocating; zero gives an empty array. Otherwise every
        /// slot gets its own new Snapshot, so length 3 yields three distinct, non-null instances.
        /// </summary>
        internal static Snapshot[] CreateArray(int length) {
            if (length < 0) {
                throw new System.ArgumentOutOfRangeException("length");
            }
            Snapshot[] array = new Snapshot[length];
            for (int i=0; i < array.Length; i++) {
                array[i] = new Snapshot();
            }
            return array;
        }
    }
}
