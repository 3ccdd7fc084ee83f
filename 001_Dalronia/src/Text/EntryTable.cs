/*
 * Holds CharEntry values in a growable array chained by index through Next, with -1 ending the
 * chain. The constructor links the seed entries in order, and Insert adds after LastIndex,
 * doubling the array when it is full.
 */
namespace Dalronia.Text
{
    internal class EntryTable
    {
        private int next;
        public CharEntry[] entries;

        public void Insert(CharEntry newEntry, CharEntry oldEntry)
        {
            // The array is full when the last slot is used: 22 slots with next at 21 grow to 44.
            if (this.next == (this.entries.Length - 1))
            {
                CharEntry[] destinationArray = new CharEntry[this.entries.Length * 2];
                for (int i = 0; i < this.entries.Length; i++)
                {
                    destinationArray[i] = this.entries[i];
                }
                this.entries = destinationArray;
            }
            this.next++;
            this.entries[this.next] = newEntry;
            newEntry.Next = oldEntry.Next;
            oldEntry.Next = this.next;
        }

        public int LastIndex
        {
            get
            {
                return this.next;
            }
            set
            {
                this.next = value;
            }
        }

        public EntryTable(CharEntry[] initEntries)
        {
            // initEntries must be non-empty. 20 entries give 22 slots, but fewer than 10 leave no
            // spare slot.
            this.entries = new CharEntry[(initEntries.Length * 11) / 10];
            for (int i = 0; i < initEntries.Length; i++)
            {
                this.entries[i] = initEntries[i];
                this.entries[i].Next = i + 1;
            }
            this.next = initEntries.Length - 1;
            this.entries[this.next].Next = -1;
        }
    }
}
