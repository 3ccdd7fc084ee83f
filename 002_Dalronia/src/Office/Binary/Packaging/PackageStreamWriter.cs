/*
 * Writes package entries into a caller-supplied list of named streams. Open takes the list, and
 * each AddEntry appends a fresh MemoryStream that becomes the current output. Both the lazily
 * created XmlWriter and the raw byte writers target that newest entry, so Open and at least one
 * AddEntry must come before any writing.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace Office.Binary.Packaging
{
    /// <summary>
    /// A wrapper over XmlWriter that is able to hold and switch multiple output streams
    /// </summary>
    internal class PackageStreamWriter : PackageWriter
    {
        #region Members

        protected List<KeyValuePair<string, System.IO.Stream>> entries;

        protected System.IO.Stream CurrentStream
        {
            get
            {
                // Returns null before Open or before the first entry; otherwise returns the newest
                // entry's stream.
                if (this.entries == null || this.entries.Count == 0)
                {
                    return null;
                }
                 return this.entries[entries.Count-1].Value;
            }
        }

        #endregion Members

        #region Constructor

        public PackageStreamWriter()
        {
        }

        #endregion Constructor

        #region Methods

        public virtual void Open(ref List<KeyValuePair<string, Stream>> streams)
        {
            // An earlier session is closed first. The list object itself is kept, so entries added
            // later appear in the caller's list.
            if (entries != null || xmlWriter != null)
            {
                Close();
            }
            entries = streams;
        }

        /// <summary>
        /// Creates a new MemoryStream as an output stream for XmlWriter
        /// </summary>
        public override void AddEntry(string name)
        {
            // Closing the writer here completes the previous entry's XML before the output
            // switches. The next XmlWriter access creates a new writer on the new stream.
            if (xmlWriter != null)
            {
                xmlWriter.Close();
                xmlWriter = null;
            }
            entries.Add(new KeyValuePair<string, System.IO.Stream>(name, new MemoryStream()));
        }

        protected override XmlWriter XmlWriter
        {
            get
            {
                if (xmlWriter == null)
                {
                    xmlWriter = System.Xml.XmlWriter.Create(CurrentStream, writerSettings);
                }
                return xmlWriter;
            }
        }

        public override void WriteBytes(byte[] buffer, int offset, int count)
        {
            CurrentStream.Write(buffer, offset, count);
        }

        /// <summary>
        ///  Copies the given stream into the current output stream
        /// </summary>
        public override void Write(System.IO.Stream input)
        {
            byte[] buffer = new byte[4096];
            int read;
            // Copies from the input's current position in 4096-byte chunks until Read returns 0.
            while ((read = input.Read(buffer, 0, 4096)) > 0)
            {
                CurrentStream.Write(buffer, 0, read);
            }
        }

        #endregion Methods
    }
}
