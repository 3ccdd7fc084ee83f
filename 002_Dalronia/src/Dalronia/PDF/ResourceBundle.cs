/*
 * Holds PDF dictionary entries and an optional content stream, and writes them as one PDF object.
 */
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Pdf
{
    internal class ResourceBundle
    {
        private Dictionary<string, string> entries;
        private Stream stream;

        internal ResourceBundle(Dictionary<string, string> entries)
        {
            this.entries = entries;
        }

        internal ResourceBundle(Dictionary<string, string> entries, Stream stream)
        {
            this.entries = entries;
            this.stream = stream;
        }

        /// <summary>
        /// Does nothing when entries is null, or when there are no entries and no stream. With a
        /// stream, /Length is written as a reference, and the referenced object is emitted after
        /// the main object because the length is only known once WriteStream returns. lengthObject
        /// links the reference to that later object.
        /// </summary>
        public static void WriteEntries(PdfWriter writer, object state)
        {
            ResourceBundle bundle = state as ResourceBundle;
            object lengthObject = new object();
            long length = 0L;
            if (bundle.entries == null || bundle.entries.Count == 0 && bundle.stream == null)
            {
                return;
            }
            writer.BeginObject();
            foreach (string key in bundle.entries.Keys)
            {
                writer.Dictionary.WriteEntry(key, bundle.entries[key]);
            }
            if (bundle.stream != null)
            {
                writer.Dictionary.WriteReference("/Length", lengthObject);
            }
            writer.Dictionary.Close();
            if (bundle.stream != null)
            {
                length = writer.WriteStream(bundle.stream, true);
            }
            writer.EndObject();
            if (bundle.stream != null)
            {
                writer.BeginIndirectObject(lengthObject);
                writer.WriteNumber(length);
                writer.EndObject();
            }
        }
    }
}
