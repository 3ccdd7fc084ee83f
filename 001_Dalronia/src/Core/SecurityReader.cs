/*
 * Loads licensing code that ships as an encrypted embedded resource and forwards calls to it, next
 * to several small collection and settings types. Security.Load decrypts each resource whose name
 * ends in SecurityImpl with values derived from the key, writes the resulting assembly to a temp
 * file, loads it, and keeps one instance and its Invoke method in static fields. Security.Invoke
 * then routes every call through that instance and throws when nothing has been loaded. The other
 * types stand alone: a deque kept in the middle of a growable array, an ArrayList that raises
 * events after each change, document encryption settings, and titled collections whose ToString
 * lists their items.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;
using AccessPermissions = Dalronia.Xml2PDF.AccessPermissions;

namespace Dalronia.Core
{
    /// <summary>
    /// Loads and invokes the licensing implementation.
    /// </summary>
    internal class Security
    {
        /// <summary>
        /// With an instance loaded, the method id and the argument array are passed as the two
        /// arguments of its Invoke. Otherwise the message separates a key that was never loaded
        /// (LoadedKey null or empty) from a key that was loaded but produced no instance.
        /// </summary>
        public static object Invoke(string methodid, params object[] args)
        {
            if (securityInstance != null)
                return mi.Invoke(securityInstance, new object[] { methodid, args });
            else
                if (LoadedKey == null || LoadedKey.Length == 0)
                throw new Exception("Engine is not initialized.");
            throw new Exception("Invalid or expired licence.");
        }

        static public string serialKey = "XXXXXXX-XXXXXXX-XXXXXXX-XXXXXXX-XXXXXXX-XXXXXXX";

        /// <summary>
        /// Set together with mi by Load and shared by the whole process; both stay null until a
        /// resource yields an instance.
        /// </summary>
        static object securityInstance = null;
        static MethodInfo mi = null;
        /// <summary>
        /// Key of the last completed Load. It is also set when no SecurityImpl resource exists, so
        /// Invoke then reports an invalid licence rather than an uninitialised engine.
        /// </summary>
        static public string LoadedKey = null;

        // Other names of the loaded key, as the callers read it (APDestination.Save, Xml2PDFConnector.Init).
        static public string Token { get { return LoadedKey; } }
        static public string KEY { get { return LoadedKey; } }

        /// <summary>
        /// Reads four bytes as one big-endian unsigned value, for example 00 00 01 02 gives 258. A
        /// byte past the end (-1 from ReadByte) counts as 0, so reading at the end of the stream
        /// gives 0.
        /// </summary>
        static uint BEReadUInt(Stream fin)
        {
            // MSB = Most Significant Byte
            // LSB = Least Significant Byte
            //big endian: MSB arrives first
            int b1 = fin.ReadByte(); //MSB
            int b2 = fin.ReadByte();
            int b3 = fin.ReadByte();
            int b4 = fin.ReadByte(); //least significant
            return ((uint)Math.Max(b1, 0) << 24) | ((uint)Math.Max(b2, 0) << 16) | ((uint)Math.Max(b3, 0) << 8) | ((uint)Math.Max(b4, 0));
        }


        public static void Load(string key)
        {
            // A null or empty key falls back to serialKey. A key equal to the one already loaded
            // returns at once without reading anything.
            if (key == null || key.Length == 0) key = serialKey;
            bool resourceFound = false;
            if (!String.Equals(LoadedKey, key))
            {
                // Each resource whose name ends in SecurityImpl is read in turn, even after an
                // earlier one has produced an instance.
                foreach (string resource in Assembly.GetExecutingAssembly().GetManifestResourceNames())
                {
                    if (resource.EndsWith("SecurityImpl"))
                    {
                        Stream fin = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource);
                        try
                        {
                            resourceFound = true;
                            // The resource is a sequence of records: a block count, two header
                            // values and that many data words, all big-endian. Records are tried
                            // in turn until one yields an instance.
                            for (; ; ) // break if number of blocks is zero
                            {
                                int blocks = (int)BEReadUInt(fin);
                                //bad read or end-of-file: no (more) repetitions will be parsed

                                if (blocks == 0) break;

                                uint nCount = BEReadUInt(fin);
                                uint nVector = BEReadUInt(fin);

                                uint[] data = new uint[blocks];
                                for (int i = 0; i < blocks; i++)
                                    data[i] = BEReadUInt(fin);

                                // Values derived from the key decrypt the record's header value
                                // first. The decrypted vector then sets up, together with the
                                // record's count, a second cipher for the data words. A new
                                // BlockCipher is made for each pass, so no state carries over
                                // between them.
                                uint[] vector = CodecUtils.GetVector(key);
                                uint nCountCalc = vector[0] ^ vector[1] ^ vector[3];
                                uint nVectorCalc = vector[0] ^ vector[2] ^ vector[3];

                                //decrypt the vector
                                BlockCipher sched = new BlockCipher();
                                sched.DecryptOFB(vector[0], nCountCalc, nVectorCalc, nVector);
                                sched.DecryptBlocks(ref vector);

                                //now decrypt the data
                                sched = new BlockCipher();
                                sched.DecryptOFB(nCount, vector[3], vector[4], vector[5]);
                                sched.DecryptBlocks(ref data);

                                //get data length
                                try
                                {
                                    // The first decrypted word is the byte length; the bytes
                                    // follow from data[1], four to a word, most significant first.
                                    // Example: a length of 5 takes all four bytes of data[1] and
                                    // the top byte of data[2]. A length larger than the words
                                    // provide throws, and the catch below then moves on to the
                                    // next record.
                                    int bytes = (int)data[0];
                                    byte[] binAssembly = new byte[bytes];
                                    // Each pass writes up to four bytes and advances i four times
                                    // in all (three inside, one by the loop); the i < bytes checks
                                    // stop at a length that is not a multiple of four.
                                    for (int i = 0; i < bytes; i++)
                                    {
                                        if (i < bytes) binAssembly[i] = (byte)((data[i / 4 + 1] >> 24) & 0xFF);
                                        i++;
                                        if (i < bytes) binAssembly[i] = (byte)((data[i / 4 + 1] >> 16) & 0xFF);
                                        i++;
                                        if (i < bytes) binAssembly[i] = (byte)((data[i / 4 + 1] >> 8) & 0xFF);
                                        i++;
                                        if (i < bytes) binAssembly[i] = (byte)((data[i / 4 + 1]) & 0xFF);
                                    }

                                    //build the temp path
                                    string tmp_path = Path.GetTempPath() + "as_tmp\\";
                                    // Temp files go in an as_tmp folder under the system temp
                                    // path, created on first use.
                                    if (!Directory.Exists(tmp_path))
                                        Directory.CreateDirectory(tmp_path);

                                    //build the tmp file name
                                    string _tmpName = null;

                                    //delete files left by a crashed process
                                    int nowTicks = (int)(DateTime.Now.Ticks % 0x100000000);
                                    // Names begin with eight hex digits of a tick stamp. A file is
                                    // deleted when its stamp is more than 0.01 minutes (600 ms)
                                    // older than now, comparing the low 32 bits of the ticks.
                                    // Files that are locked, inaccessible or oddly named are
                                    // skipped by the catches.
                                    foreach (string _name in Directory.GetFiles(tmp_path, "*_*.tmp"))
                                    {
                                        try
                                        {
                                            int _ticksSaved = int.Parse(Path.GetFileName(_name).Substring(0, 8), System.Globalization.NumberStyles.AllowHexSpecifier);
                                            if (TimeSpan.FromTicks(nowTicks - _ticksSaved).TotalMinutes > 0.01)
                                                File.Delete(_name);
                                        }
                                        catch (UnauthorizedAccessException) { }
                                        catch (IOException) { }
                                        catch (ArgumentException) { }
                                        catch (FormatException) { }
                                    }

                                    // Tries index 0, 1, 2 and so on under the same stamp; for
                                    // example, stamp 1A2B3C4D and index 0 give
                                    // 1A2B3C4D_00000000.tmp. CreateNew fails on an existing name,
                                    // so no file is overwritten.
                                    int inxName;
                                    for (inxName = 0; inxName < Int32.MaxValue; inxName++)
                                    {
                                        _tmpName = String.Format("{0}{2:X8}_{1:X8}.tmp", tmp_path, inxName, nowTicks);
                                        try
                                        {
                                            if (File.Exists(_tmpName)) continue;
                                            using (FileStream fout = new FileStream(_tmpName, FileMode.CreateNew,
                                                FileAccess.Write, FileShare.None))
                                            {
                                                fout.Write(binAssembly, 0, binAssembly.Length);
                                            }
                                        }
                                        catch //File.Exists or stream constructor failed,
                                        //couldn't create a file: try the next name
                                        {
                                            continue;
                                        }
                                        try
                                        {
                                            // A load failure of the two caught kinds retries with
                                            // a fresh copy under the next name. Any other
                                            // exception, including the one raised when
                                            // CreateInstance returns null, reaches the outer catch
                                            // and moves on to the next record.
                                            Assembly a = Assembly.LoadFrom(_tmpName);
                                            securityInstance = a.CreateInstance("SecurityImpl");
                                            mi = securityInstance.GetType().GetMethod("Invoke");
                                            break;
                                        }
                                        catch (FileNotFoundException) { }
                                        catch (FileLoadException) { }
                                    } //for
                                    //another exception types are not expected

                                    break; //success
                                }
                                catch
                                {
                                } //end try
                            } //end for
                        }
                        finally
                        {
                            // The resource stream is closed whether a record succeeded, the
                            // records ran out, or an exception escaped the record loop.
                            if (fin != null) fin.Dispose();
                        }
                    } //end if
                } //end foreach
                // Only a found resource that gave no instance is an error. With no matching
                // resource at all, the key is recorded and Load returns normally.
                if (resourceFound && securityInstance == null)
                {
                    //all resources were tried, none was successful
                    throw new Exception("Invalid or expired license.");
                } //endif
                // Reached only on success or when no resource matched, so a key that failed is
                // tried again on the next Load call.
                LoadedKey = key;
            } //endif
        }
    }

    /// <summary>
    /// Execution dequeuer.
    /// </summary>
    /// <remarks>
    /// Very simple (array-based) implementation.
    /// </remarks>
    internal class GlyphPathBuffer
    {
        /// <summary>
        /// Index of the first item. Items occupy m_data[m_bottom] up to m_data[m_top - 1], and
        /// m_top == m_bottom means empty.
        /// </summary>
        private int m_bottom;
        private int m_capacity;
        private object[] m_data;
        private int m_top;

        /// <summary>
        /// Sets up data.
        /// </summary>
        /// <param name="capacity">Capacity.</param>
        public GlyphPathBuffer(int capacity)
        {
            m_capacity = capacity;
            m_data = new object[capacity];
            // Both ends start in the middle so either end has room before the array grows.
            m_top = m_bottom = capacity / 2;
        }

        /// <summary>
        /// Sets up data.
        /// </summary>
        public GlyphPathBuffer()
        {
            m_capacity = 100;
            m_data = new object[100];
            m_top = m_bottom = 100 / 2;
        }

        /// <summary>
        /// Append an entity.
        /// </summary>
        /// <param name="entity">Entity object.</param>
        public void Push(object entity)
        {
            // Grows by 50 slots at the end one step early, when a single free slot remains; items
            // keep their indices. With the default capacity of 100, the 50th push from empty
            // (m_top = 99) grows the array to 150.
            if (m_top == m_capacity - 1)
            {
                object[] buf = m_data;
                m_data = new object[m_capacity += 50];
                buf.CopyTo(m_data, 0);
            }
            m_data[m_top] = entity;
            m_top++;
        }

        /// <summary>
        /// Prepend an entity.
        /// </summary>
        /// <param name="entity">Entity object.</param>
        public void PushFront(object entity)
        {
            // With no room in front, grows by 50 slots and shifts every item up by 50, moving both
            // indices with them.
            if (m_bottom == 0)
            {
                object[] buf = m_data;
                m_data = new object[m_capacity += 50];
                buf.CopyTo(m_data, 50);
                m_bottom = 50;
                m_top += 50;
            }
            m_bottom--;
            m_data[m_bottom] = entity;
        }

        /// <summary>
        /// Delete last entity.
        /// </summary>
        /// <returns>Entity object.</returns>
        public object Pop()
        {
            // An empty buffer returns null, which can't be told apart from a stored null item;
            // check Count when nulls may be stored.
            if (m_top == m_bottom) return null;

            m_top--;
            object result = m_data[m_top];
            // The vacated slot is cleared so the buffer keeps no reference to the removed item.
            m_data[m_top] = null;
            return result;
        }

        /// <summary>
        /// Delete first entity.
        /// </summary>
        /// <returns>Entity object.</returns>
        public object PopFront()
        {
            if (m_top == m_bottom) return null;

            m_bottom++;
            object result = m_data[m_bottom - 1];
            m_data[m_bottom - 1] = null;
            return result;
        }

        /// <summary>
        /// Get last entity.
        /// </summary>
        /// <returns>Entity object.</returns>
        public object Peek()
        {
            if (m_top == m_bottom) return null;
            return m_data[m_top - 1];
        }

        /// <summary>
        /// Get first entity only if the queue isn't empty.
        /// </summary>
        /// <returns>Entity object.</returns>
        public object PeekFront()
        {
            if (m_top == m_bottom) return null;
            return m_data[m_bottom];
        }
        public object PeekFirst() { return PeekFront(); }

        // Other names the callers use: n09D1 appends at the end, the rest work on the first entity.
        public void n09D1(object entity) { Push(entity); }
        public object n09D2() { return PopFront(); }
        public object PopBottom() { return PopFront(); }
        public object RemoveFirst() { return PopFront(); }
        public object PeekBottom() { return PeekFront(); }

        /// <summary>
        /// Get entity by index.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <returns>Entity object.</returns>
        public object this[int index]
        {
            get
            {
                // Index 0 is the first item; an index outside 0 to Count - 1 returns null instead
                // of throwing.
                if (m_top - m_bottom > index && index >= 0)
                    return m_data[m_bottom + index];
                return null;
            }
        }

        /// <summary>
        /// Get queue size.
        /// </summary>
        public int Count
        {
            get { return m_top - m_bottom; }
        }

        /// <summary>
        /// Clear.
        /// </summary>
        public void Clear()
        {
            // Resets both ends to the middle of the current capacity, which may have grown; for
            // example, the middle is 75 after one growth from 100.
            m_top = m_bottom = m_capacity / 2;
        }
    }

    /// <summary>
    /// ArrayList based on events.
    /// </summary>
    internal class ObservableList : ArrayList
    {
        /// <summary>
        /// Each event has one delegate field. The Added group and the ItemAdded group of names
        /// write to the same fields, so a handler added under one name can be removed under the
        /// other.
        /// </summary>
        private ListChangedHandler onAdd;
        private ListChangedHandler onInsert;
        private ListChangedHandler onRemoveAt;
        private ListChangedHandler onClear;
        private ListChangedHandler onSet;

        
        /// <summary>
        /// Every change is made in the base list first, so listeners see the list already updated.
        /// </summary>
        public override int Add(object value)
        {
            int idx = base.Add(value);
            DispatchEvent(this.onAdd, idx, value);
            return idx;
        }

        
        public override void Insert(int index, object value)
        {
            base.Insert(index, value);
            DispatchEvent(this.onInsert, index, value);
        }

        
        public override void RemoveAt(int index)
        {
            // The item is read before removal so Removed listeners still receive it.
            object value = this[index];
            base.RemoveAt(index);
            DispatchEvent(this.onRemoveAt, index, value);
        }

        
        public override void Remove(object value)
        {
            // Does nothing for an item not in the list; otherwise removes its first occurrence and
            // raises the same event as RemoveAt.
            int index = IndexOf(value);
            if (index == -1) return;
            base.RemoveAt(index);
            DispatchEvent(this.onRemoveAt, index, value);
        }

        
        /// <summary>
        /// Setting an item raises the set event with its index and new value.
        /// </summary>
        public override object this[int index]
        {
            get { return base[index]; }
            set
            {
                base[index] = value;
                DispatchEvent(this.onSet, index, value);
            }
        }

        public override void Clear()
        {
            base.Clear();
            // Index -1 with a null value marks a clear rather than a single item.
            DispatchEvent(this.onClear, -1, null);
        }

        /// <summary>
        /// Item added event listener.
        /// </summary>
        public event ListChangedHandler Added
        {
            // These accessors lock on the instance; the ItemAdded group further down does not.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { this.onAdd += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { this.onAdd -= value; }
        }

        /// <summary>
        /// Item inserted event listener.
        /// </summary>
        public event ListChangedHandler Inserted
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { this.onInsert += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { this.onInsert -= value; }
        }

        /// <summary>
        /// Item removed event listener.
        /// </summary>
        public event ListChangedHandler Removed
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { this.onRemoveAt += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { this.onRemoveAt -= value; }
        }

        /// <summary>
        /// List cleared event listener.
        /// </summary>
        public event ListChangedHandler Cleared
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { this.onClear += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { this.onClear -= value; }
        }

        /// <summary>
        /// The names the font tables subscribe under.
        /// </summary>
        public event ListChangedHandler ItemAdded
        {
            add { this.onAdd += value; }
            remove { this.onAdd -= value; }
        }

        public event ListChangedHandler ItemInserted
        {
            add { this.onInsert += value; }
            remove { this.onInsert -= value; }
        }

        public event ListChangedHandler ItemRemoved
        {
            add { this.onRemoveAt += value; }
            remove { this.onRemoveAt -= value; }
        }

        public event ListChangedHandler ItemSet
        {
            add { this.onSet += value; }
            remove { this.onSet -= value; }
        }

        public event ListChangedHandler ItemReplaced
        {
            add { this.onSet += value; }
            remove { this.onSet -= value; }
        }

        private void DispatchEvent(ListChangedHandler ev, int index, object value)
        {
            if (ev == null) return;

            // Each listener is called separately with its own event arguments, so an exception
            // from one does not stop the rest from being called.
            ListChangedHandler del = null;
            //notify listeners
            foreach (ListChangedHandler d in ev.GetInvocationList())
            {
                try
                {
                    del = d;
                    del(this, new ListChangedEventArgs(index, value));
                }
                catch
                {
                    //listener is dead, remove
                    ev -= del;
                }
            }
        }
    }

    /// <summary>
    /// ArrayList event args.
    /// </summary>
    internal class ListChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Set up data.
        /// </summary>
        /// <param name="index">Item index.</param>
        /// <param name="value">Item value.</param>
        public ListChangedEventArgs(int index, object value)
        {
            this.Index = index;
            this.Value = value;
        }

        /// <summary>
        /// Default.
        /// </summary>
        public ListChangedEventArgs()
        {
        }

        /// <summary>
        /// Item index.
        /// </summary>
        public int Index;

        /// <summary>
        /// Item value.
        /// </summary>
        public object Value;
    }

    /// <summary>
    /// Passwords and access permissions for an output document; it starts with no passwords and
    /// AllowAll.
    /// </summary>
    [Serializable]
    internal class DocumentEncryption
    {
        protected string ownerPassword;
        protected string userPassword;

        protected AccessPermissions permissions;

        public DocumentEncryption()
        {
            this.ownerPassword = null;
            this.userPassword = null;
            this.permissions = AccessPermissions.AllowAll;
        }

        public DocumentEncryption(AccessPermissions accessPermissions, string ownerPassword, string userPassword)
        {
            this.ownerPassword = ownerPassword;
            this.userPassword = userPassword;
            this.permissions = accessPermissions;
        }

        public DocumentEncryption(AccessPermissions pp)
        {
            this.ownerPassword = null;
            this.userPassword = null;
            this.permissions = pp;
        }

        public string OwnerPassword
        {
            get { return ownerPassword; }
            set { ownerPassword = value; }
        }

        public string UserPassword
        {
            get { return userPassword; }

            set { userPassword = value; }
        }

        public bool IsProtected
        {
            // Any non-null password, even an empty string, or any permissions other than AllowAll
            // count as protected.
            get { return UserPassword != null || OwnerPassword != null || !(permissions == AccessPermissions.AllowAll); }
        }

        public AccessPermissions Permissions
        {
            get { return permissions; }

            set { permissions = value; }
        }
    }

    /// <summary>
    /// State wrapping a titled table.
    /// </summary>
    internal abstract class LicenseState
    {
        public const int TypeNone = 0;
        public const int TypeLimit = 1000;

        /// <summary>
        /// Wrapped table.
        /// </summary>
        protected TitledTable wrapped;

        /// <summary>
        /// Static, so shared by every LicenseState subclass and instance.
        /// </summary>
        public static string Prefix;
        public static string Suffix;
        public static bool IsEnabled;

        public abstract void Add(int type, object value);

        /// <summary>
        /// Set up data.
        /// </summary>
        /// <param name="table">Wrapped table.</param>
        public LicenseState(TitledTable table)
        {
            wrapped = table;
        }

        public TitledTable Wrapped
        {
            get { return wrapped; }
        }

        /// <summary>
        /// Delegates to the wrapped table, so it throws if the state was built with a null table.
        /// </summary>
        public override string ToString()
        {
            return wrapped.ToString();
        }
    }

    internal abstract class TitledList : System.Collections.ArrayList, ITitled
    {
        protected int typeCode;

        public TitledList(int type)
        {
            typeCode = type;
        }

        public int Type { get { return typeCode; } }

        public abstract string Title
        {
            get;
        }

        public override string ToString()
        {
            // Prints the title and item count, then each item on its own line indented eight
            // spaces; for example, a title Fonts with two items gives the line Fonts (2
            // occurences): followed by two item lines.
            string result = Title + " (" + this.Count + " occurences):\n";
            foreach (object obj in this)
                result += "        " + obj.ToString() + "\n";
            return result;
        }
    }

    internal abstract class TitledTable : System.Collections.Hashtable, ITitled
    {
        protected int typeCode;

        public TitledTable(int type)
        {
            typeCode = type;
        }

        public int Type { get { return typeCode; } }

        public abstract string Title
        {
            get;
        }

        public override string ToString()
        {
            string result = Title + " (" + this.Count + " occurences):\n";
            // Lists only the values, indented four spaces, in the Hashtable's enumeration order,
            // which need not match insertion order.
            foreach (object obj in Values)
                result += "    " + obj.ToString() + "\n";
            return result;
        }
    }
}
