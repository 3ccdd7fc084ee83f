/*
 * Collects package parts as in-memory streams in a list of name and stream pairs that the caller
 * supplies. Open adopts the list and CreatePart appends a new MemoryStream. Every write goes to
 * the last entry, so a part's content must follow its CreatePart call. The XML writer is created
 * lazily over that stream and is closed when the next part starts.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace App.Packaging
{
    public class PackageWriter : PartWriter
    {
        #region class members

        protected List<KeyValuePair<string, Stream>> parts;

        protected Stream CurrentStream
        {
            get
            {
                // This is null before Open and until the first CreatePart.
                if (parts == null || parts.Count == 0)
                {
                    return null;
                }
                else
                {
                    return (parts[parts.Count - 1]).Value;
                }
            }
        }

        #endregion

        #region constructors
        public PackageWriter()
            : base()
        {
        }

        #endregion
        public virtual void Open(ref List<KeyValuePair<string, Stream>> outputParts)
        {
            // Any earlier list or open XML writer is passed to Close before the new list replaces
            // it.
            if ((parts != null) || (currentXmlWriter != null))
            {
                Close();
            }

            // Only the reference is kept, so parts added later appear in the caller's own list.
            parts = outputParts;
        }

        public override void CreatePart(string partName)
        {
            if (currentXmlWriter != null)
            {
                currentXmlWriter.Close();
                currentXmlWriter = null;
            }

            parts.Add(new KeyValuePair<string, Stream>(partName, new MemoryStream()));
        }

        protected override XmlWriter XmlWriter
        {
            get
            {
                if (currentXmlWriter == null)
                {
                    currentXmlWriter = System.Xml.XmlWriter.Create(CurrentStream, xmlWriterSettings);
                }
                return currentXmlWriter;
            }
        }

        public override void WriteBytes(byte[] buffer, int offset, int count)
        {
            CurrentStream.Write(buffer, offset, count);
        }

        public override void Write(Stream input)
        {
            byte[] buffer = new byte[4096];
            int bytesRead;
            // Copies in 4096-byte chunks until Read returns 0. The input is neither rewound nor
            // closed here.
            while ((bytesRead = input.Read(buffer, 0, 4096)) > 0)
            {
                CurrentStream.Write(buffer, 0, bytesRead);
            }
        }
    }
}
