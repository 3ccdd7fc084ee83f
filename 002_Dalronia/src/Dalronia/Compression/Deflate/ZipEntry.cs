using System;
using System.IO;

namespace Dalronia.Compression.Deflate {
    using CompressionLevel = Dalronia.Filters.Zip.CompressionMethod;

    /// <summary>
    /// Represents an entry in a ZipFile.  The name of the file must conform to
    /// portable pathname syntax.
    /// </summary>
    internal class ZipEntry : ICloneable {

        /// <summary>
        /// Bit set recording which optional values were set; the bits are the known* constants at
        /// the end of the class.
        /// </summary>
        ushort known;
        ushort versionMadeBy;
        string name;
        ulong size;
        ulong compressedSize;
        ushort versionToExtract;
        uint crc;
        uint dosTime;
        string comment;
        int flags;
        int offset;

        /// <summary>
        /// Gets or sets bit 0 of the entry flags.
        /// </summary>
        public bool IsText {
            get {
                return ((Flags & 1) == 0) ? false : true;
            }
            set {
                if ( value ) {
                    this.Flags |= 1;
                } else {
                    Flags &= ~1;
                }
            }
        }

        /// <summary>
        /// Flags of this entry
        /// </summary>
        public int Flags {
          get {
            return flags;
          }
          set {
            flags = value;
          }                
        }

        public int Permissions {
          get {
            return permissions;
          }
          set {
            permissions = value;
          }
        }

        /// <summary>
        /// An int widened to long keeps its sign, so any negative offset fails the mask test and
        /// throws; every non-negative int passes.
        /// </summary>
        public int Offset {
          get {
            return offset;
          }
          set {
            if ( (value & ~0xffffffffL) != 0 ) {
              throw new ArgumentOutOfRangeException("Offset");
            }
            offset = value;
          }
        }

        /// <summary>
        /// External file attributes as host-dependent bit field, or -1 if not known.
        /// </summary>
        public int Attributes {
            get {
                // Gives -1 until set through the setter or copied from another entry.
                return (((known & knownExternalAttributes) == 0) ? -1 : externalFileAttributes);
            }
            set {
                externalFileAttributes = value;
                known |= (ushort)knownExternalAttributes;
            }
        }

        /// <summary>
         /// Get the version made by for this entry or zero if no
         /// value is defined.
         /// </summary>
        public int VersionMadeBy {
            get {
                // The low byte is the version and the high byte the host system: 0x0314 gives
                // version 20 and platform 3.
                return versionMadeBy & 0xff;
            }
        }

        /// <summary>
        /// Get the host system part of the version made by value.
        /// </summary>
        public int Platform {
            get {
                return versionMadeBy >> 8 & 0xff;
            }
        }

        #region Constructors

        /// <summary>
        /// Creates a zip entry.
        /// </summary>
        /// <param name="name">The name for this entry.  Can include directory components.
        /// The convention for names is 'unix' style paths with relative names only.
        /// There are with no device names.  All path components should be present in the 
        /// directory.
        /// </param>
        /// <exception name="ArgumentNullException">if the entry is null</exception>
        /// <exception name="ArgumentException">if the entry name is empty</exception>
        public ZipEntry(string name) : this(name, 0, 20) {
        }

        /// <summary>
        /// Both shorter constructors pass 20 as made-by, which is version 20 on platform 0.
        /// </summary>
        internal ZipEntry(string name, int versionRequiredToExtract) : this(name, versionRequiredToExtract, 20) {
        }

        /// <summary>
        /// These initializers run before any constructor body, so a new entry starts with unknown
        /// attributes and permissions and the Deflated method.
        /// </summary>
        int externalFileAttributes = -1;
        CompressionLevel method = CompressionLevel.Deflated;

        int permissions = -1;


        internal ZipEntry(string name, int versionRequiredToExtract, int madeByInfo) {
            if ( name == null) {
                throw new ArgumentNullException("ZipEntry name");
            }

            if ( name.Length == 0 ) {
                throw new ArgumentException("ZipEntry name is empty");
            }

            // Zero means the Version getter derives the value; any other value below 10 is
            // rejected.
            if ( versionRequiredToExtract != 0 && versionRequiredToExtract < 10 ) {
                throw new ArgumentOutOfRangeException("versionRequiredToExtract");
            }

            DateTime = DateTime.Now;
            this.name = name;
            versionMadeBy = (ushort)madeByInfo;
            versionToExtract = (ushort) versionRequiredToExtract;
        }

        /// <summary>
        /// Creates a copy of the given zip entry.
        /// </summary>
        /// <param name="entry">The entry to copy.</param>
        public ZipEntry(ZipEntry entry) {
            known = entry.known;
            name = entry.name;
            size = entry.size;
            compressedSize = entry.compressedSize;
            crc = entry.crc;
            dosTime = entry.dosTime;
            method = entry.method;
            // Set after dosTime and through the setter, so the array is copied and a timestamp
            // block in it overrides the copied time.
            Extra = entry.Extra;
            comment = entry.comment;
            versionToExtract = entry.versionToExtract;
            versionMadeBy = entry.versionMadeBy;
            externalFileAttributes = entry.externalFileAttributes;
            flags = entry.flags;
            permissions = -1;
            offset = 0;
        }
        #endregion
       

        /// <summary>
        /// Get the version required to extract this entry, or zero if none is required.
        /// </summary>
        public int Version {
            get {
                if (versionToExtract != 0) {
                    return versionToExtract;
                }

                // Derived only when no version was given: 20 for Deflated, a directory or flag bit
                // 0; 11 for attribute bit 8 when attributes are known; otherwise 10.
                int version = 10;

                if ( CompressionLevel.Deflated == method ) {
                    version = 20;
                } else if ( IsDirectory ) {
                    version = 20;
                } else if ( IsText ) {
                    version = 20;
                } else if (((known & knownExternalAttributes) != 0) && ((externalFileAttributes & 8) != 0)) {
                    version = 11;
                }

                return version;
            }
        }

        /// <summary>
        /// Get a value indicating zip64 extensions are used.
        /// </summary>
        public bool NeedsZip64 {
            get {
                return (size > 0xFFFFFFFFL) || (compressedSize > 0xFFFFFFFFL);
            }
        }


        /// <summary>
        /// Get value of Dos Time encoded long representation.
        /// </summary>
        public long ModifiedDosTime {
            get {
                return ((known & knownTime) == 0) ? 0 : dosTime;
            }
            set {
                dosTime = (uint)value;
                known |= (ushort)knownTime;
            }
        }


         /// <summary>
        /// Get/Set the time of last modification of the entry.
        /// </summary>
        public DateTime DateTime {
            // Bit layout from low to high: seconds/2 (5 bits), minute (6), hour (5), day (5),
            // month (4), years since 1980 (7). A zero value reads as the current time. A non-zero
            // value with month or day 0 makes the DateTime constructor throw.
            get {
                if (dosTime == 0) {
                    return DateTime.Now;
                }
                uint sec = 2 * (dosTime & 0x1f);
                uint min = (dosTime >> 5) & 0x3f;
                uint hrs = (dosTime >> 11) & 0x1f;
                uint day = (dosTime >> 16) & 0x1f;
                uint mon = ((dosTime >> 21) & 0xf);
                uint year = ((dosTime >> 25) & 0x7f) + 1980;
                return new DateTime((int)year, (int)mon, (int)day, (int)hrs, (int)min, (int)sec);
            }
            set {
                // Odd seconds are lost, so 13:45:31 reads back as 13:45:30. The year wraps outside
                // 1980 to 2107: 2108 stores as 1980.
                ModifiedDosTime = (uint)((value.Year - 1980 & 0x7f) << 25 |
                    (value.Month) << 21 |
                    (value.Day) << 16 |
                    (value.Hour) << 11 |
                    (value.Minute) << 5 |
                    (value.Second) >> 1);
            }
        }

        /// <summary>
        /// Gets the name of this entry
        /// </summary>
        public string Name {
            get {
                return this.name;
            }
        }

        /// <summary>
        /// Fix a name so that it is valid within a zip file.  The returned name will have all 
        /// back slashes converted to forward slashes.  A root part of the path is removed.
        /// </summary>
        /// <param name="name">Name to fix</param>
        /// <param name="relativePath">When true a leading separator is removed; otherwise a '/' is
        /// prepended to a name that does not start with a separator.</param>
        public static string NormalizeName(string name, bool relativePath) {
            // C:\dir\a.txt gives dir/a.txt when relative and /dir/a.txt otherwise; a null name
            // gives an empty string.
            if (name == null) {
                return "";
            }

            if (Path.IsPathRooted(name)) {
                // for UNC names...  \\machine\share\zoom\beet.txt gives \zoom\beet.txt
                name = name.Substring(Path.GetPathRoot(name).Length);
            }

            name = name.Replace(@"\", "/");
            if (relativePath) {
                if ((name.Length > 0) && ((name[0] == Path.AltDirectorySeparatorChar) || (name[0] == Path.DirectorySeparatorChar))) {
                    name = name.Remove(0, 1);
                }
            } else if ((name.Length > 0) && ((name[0] != Path.AltDirectorySeparatorChar) && (name[0] != Path.DirectorySeparatorChar))) {
                name = name.Insert(0, "/");
            }

            return name;
        }

        public static string NormalizeName(string name) {
            return NormalizeName(name, true);
        }

        /// <summary>
        /// Get/Set the size of the uncompressed data.
        /// </summary>
        /// <returns>The size or -1 if unknown.</returns>
        public long Size {
            get {
                return (known & knownSize) == 0 ? -1L : (long)size;
            }
            set {
                // A negative value or one above 0xFFFFFFFF throws; the getter gives -1 until a
                // size is set.
                if ((value & ~0xffffffffL) != 0) {
                    throw new ArgumentOutOfRangeException("size");
                }
                this.size = (ulong)value;
                known |= (ushort)knownSize;
            }
        }

        /// <summary>
        /// Get/Set the size of the file in the archive, or -1 if not known.
        /// </summary>
        public long CompressedSize {
            get {
                if ((known & knownCompressedSize) != 0) {
                    return (long)compressedSize;
                } 
                return -1;
            }
            set {
                if ((value & ~0xffffffffL) != 0) {
                    throw new ArgumentOutOfRangeException();
                }

                compressedSize = (ulong)value;
                known |= (ushort)knownCompressedSize;
            }
        }

        /// <summary>
        /// Get/set the CRC of the uncompressed data.
        /// </summary>
        /// <returns>Returns a negative value if the CRC is not known.</returns>
        public long Crc {
            get {
                // The mask keeps the result non-negative, leaving -1 free to mean unknown.
                return (known & knownCrc) == 0 ? -1L : crc & 0xFFFFFFFFL;
            }
            set {
                if ((crc & 0xffffffff00000000L) != 0) {
                    throw new ArgumentOutOfRangeException();
                }
                crc = (uint)value;
                known |= (ushort)knownCrc;
            }
        }


        /// <summary>
        /// Get/Set the compression method.
        /// </summary>
        public CompressionLevel Method {
          get {
            return method;
          }
          set {
            method = value;
          } 
        }

        byte[] extra;

        /// <summary>
        /// Get/set the extra data.
        /// </summary>
        public byte[] Extra {
            // The getter returns the stored array itself; the setter stores a copy.
            get {
                return extra;
            }
            set {
                if ( value == null )
                    extra = null;
                else {
                    if ( value.Length > 0xffff ) {
                        throw new ArgumentOutOfRangeException();
                    }

                    extra = new byte[value.Length];
                    Array.Copy(value, 0, extra, 0, value.Length);

                    // A header cut short raises IndexOutOfRangeException, which the catch absorbs,
                    // so malformed data never fails the assignment.
                    try {

                        int n = 0;
                        // Each block is a 2-byte little-endian type, a 2-byte little-endian
                        // length, then that many data bytes.
                        while ( n < extra.Length ) {

                            int type = extra[n++] & 0xff;
                            type |= (extra[n++] & 0xff) << 8;

                            int len = extra[n++] & 0xff;
                            len |= (extra[n++] & 0xff) << 8;

                            // A block running past the end stops parsing, and the bytes stay
                            // stored.
                            if ( len < 0 || n + len > extra.Length ) {

                              break;
                            }

                            // Type 0x5455 with flag bit 0 and at least 5 bytes carries a 32-bit
                            // little-endian count of seconds from 1970, taken as UTC and converted
                            // to local time.
                            if ( type == 0x5455 ) {

                                int flags = extra[n];

                                if ((flags & 1) != 0 && len >= 5) {

                                    // Counts of 2^31 and above turn negative here and give dates
                                    // before 1970.
                                    int seconds = (extra[n + 1] & 0xff) |
                                        ((extra[n + 2] & 0xff) << 8) |
                                        ((extra[n + 3] & 0xff) << 16) |
                                        ((extra[n + 4] & 0xff) << 24);

                                    DateTime = (new DateTime(1970, 1, 1, 0, 0, 0) + new TimeSpan(0, 0, 0, seconds, 0)).ToLocalTime();
                                    known |= (ushort)knownTime;
                                }
                            }

                            n += len;
                        }

                    } catch ( Exception ) {
                      
                    }
                }
            }
        }

        /// <summary>
        /// Get/set the entry comment.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">if entry comment length is greater than 0xffff.</exception>
        /// <returns>The comment or null if not set</returns>
        public string Comment {
            get {
                return this.comment;
            }
            set {
                if ( value != null && value.Length > 0xffff ) {
                    throw new ArgumentOutOfRangeException();
                }
                comment = value;
            }
        }


        /// <summary>
        /// Gets a value indicating if the entry is a directory.
        /// </summary>
        /// <remarks>
        /// There is no requirement that directory entries be
        /// present, although its is quite common and within the PkZip specification.
        /// </remarks>
        public bool IsDirectory {
            get {
                int nameLength = this.name.Length;
                bool result = nameLength > 0 && this.name[nameLength - 1] == '/';
                // Besides a trailing '/', attribute bit 0x10 marks a directory, but only when
                // attributes are known and Platform is 0.
                if (!result && (known & knownExternalAttributes) != 0 && Platform == 0 && (Attributes & 16) != 0) {
                    result = true;
                }
                return result;
            }
        }

        /// <summary>
        /// Gets a value indicating if the entry is a file.
        /// </summary>
        public bool IsFile {
          get {                        
            bool nIsFile = !this.IsDirectory;
            // On platform 0, attribute bit 8 also makes an entry a non-file, so IsFile can be
            // false when IsDirectory is false.
            if ( nIsFile && (known & knownExternalAttributes) != 0 && Platform == 0 && (Attributes & 8) != 0 ) { 
              nIsFile = false;                
            }
            return nIsFile;
          }
        }

        #region ICloneable Members

        /// <summary>
        /// Creates a copy of this zip entry.
        /// </summary>
        public object Clone() {
            // Shallow copy: unlike the copy constructor, offset and permissions are kept and the
            // extra array is shared with this entry.
            return this.MemberwiseClone();
        }

        #endregion

        /// <summary>
        /// Gets a string representation of this ZipEntry.
        /// </summary>
        public override string ToString() {
            return name;
        }

        static int knownSize = 0x0001;
        static int knownCompressedSize = 0x0002;
        static int knownCrc = 0x0004;
        static int knownTime = 0x0008;
        static int knownExternalAttributes = 0x0010;
    }
}
