/*
 * Recognises PostScript files by extension and builds an image from the preview embedded in a
 * binary-headed file. CanRead answers only for SourceKind.Unknown, checking the MIME type against
 * a table and then a file source's extension. The format reports preview support but no streaming,
 * so the registry's conversion paths skip it, and its Load2 returns null. CreateThumbnail reads a
 * %%BoundingBox comment for the bounds. When the file starts with a four-byte signature, it copies
 * the TIFF preview, or else the WMF one, into a StreamImage.
 */
using System;
using System.IO;
using System.Collections;

using Dalronia.Drawing.Document.Faces;

namespace Dalronia.Drawing.Document.Rendering.Images
{
using Rectangle2 = Dalronia.Core.Rectangle2;
    internal class EpsImporter : IDocumentFormat
    {
        #region Extension info

        /// <summary>
        /// Holds MIME types that CanRead matches exactly or by prefix; the table starts empty.
        /// </summary>
        private Hashtable mimeTypes;

        public EpsImporter()
        {
            mimeTypes = new Hashtable();
        }

        /// <summary>
        /// Compared case-insensitively with a file source's extension, dot included, so
        /// "Drawing.EPS" matches ".eps".
        /// </summary>
        private string[] extensions = new string[] {".ps", ".eps"};
        #endregion

        #region IDocumentFormat Members		

        public string Name
        {
            get
            {
                return "EPS";
            }
        }

        public string[] Extensions
        {
            get
            {
                return extensions;
            }
        }

        public void Configure(Dalronia.Core.ConfigNode config, bool isDefault, string key)
        {
        }

        public bool CanRead(Dalronia.Core.Source source, SourceKind kind, Dalronia.Core.ProgressTracker tracker)
        {
            SourceKind t = kind;
            // Any kind other than Unknown is rejected at once, so the registry's Xml and Stream
            // stages never pick this format.
            if (t == SourceKind.Unknown)
            {
                string s = source.MimeType;
                if (s != null)
                {
                    if (mimeTypes.ContainsKey(s))
                    {
                        return true;
                    }
                    foreach (string k in mimeTypes.Keys)
                    {
                        // A key also matches any MIME type that begins with it.
                        if (s.StartsWith(k))
                        {
                            return true;
                        }
                    }
                }
                if (source is Dalronia.Core.Source.FileSource)
                {
                    // FileInfo.Extension yields the last dot and what follows, or an empty string
                    // when there is no dot, which no entry matches.
                    string extension = new FileInfo((source as Dalronia.Core.Source.FileSource).Text).Extension;

                    foreach (string ext in extensions)
                    {
                        if (ext.ToLower().Equals(extension.ToLower()))
                        {
                            return true;
                        }
                    }
                }
            }
            else
                return false;
            return false;
        }

        public bool SupportsStreaming
        {
            get { return false; }
        }

        public IDocumentNode Load2(Dalronia.Core.Source source, DocumentContext document, Dalronia.Core.ProgressTracker tracker, Dalronia.Core.ConfigNode config, PageOutput output)
        {
            return null;
        }

        public bool SupportsPreview
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Method to get the next number from EPS
        /// </summary>
        /// <param name="input">Stream to get a number from</param>
        /// <returns>Number</returns>
        private int ReadNumber(TextReader input)
        {
            // Skips leading spaces only; a tab or any other character ends the skip.
            while (input.Peek() == 32)
            {
                input.Read();
            }

            int ret = 0;
            bool neg = false;
            if (input.Peek() == '-')
            {
                neg = true;
                input.Read();
            }
            // Peek returns -1 at end of input, which the ushort cast turns into 65535, above '9',
            // so the loop ends there too. Digits accumulate left to right, so "612" gives 6, 61
            // and then 612; input with no digits returns 0.
            while (((ushort) input.Peek()) >= '0' && ((ushort) input.Peek()) <= '9')
            {
                ret = 10*ret + input.Read() - '0';
            }
            if (neg)
            {
                ret = -ret;
            }

            return ret;
        }

        public Image CreateThumbnail(Dalronia.Core.Source source, DocumentContext document)
        {
            try
            {
                Dalronia.Core.Rectangle2 position = null;

                Stream stream = source.OpenStream(document.Tracker);
                stream.Seek(0, SeekOrigin.Begin);
                byte[] buffer = new byte[4];
                // Only the first two bytes are read here; a text file starting with "%!" has its
                // header comments scanned for the bounds.
                stream.Read(buffer, 0, 2);

                if (buffer[0] == '%' && buffer[1] == '!')
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    StreamReader sr = new StreamReader(stream);

                    // The first line is the %! line itself. Scanning covers the consecutive lines
                    // that start with %% and stops at the first other line or at the bounding box.
                    sr.ReadLine();
                    string line = sr.ReadLine();

                    while (line != null && line.StartsWith("%%"))
                    {
                        if (line.StartsWith("%%BoundingBox: "))
                        {
                            // Removes the 15-character "%%BoundingBox: " prefix; the four integers
                            // then go into Rectangle2 in the order written, so "0 0 612 792" gives
                            // (0, 0, 612, 792).
                            line = line.Substring(15);

                            TextReader tr = new StringReader(line);
                            position = new Dalronia.Core.Rectangle2(ReadNumber(tr), ReadNumber(tr), ReadNumber(tr), ReadNumber(tr));
                            break;
                        }
                        else
                        {
                            line = sr.ReadLine();
                        }
                    }
                }
                StreamImage preview = null;

                // Rewinds and checks for the four-byte signature of the binary form. Only this
                // form yields a preview, so a plain text file returns null even when its bounding
                // box was read.
                stream.Seek(0, SeekOrigin.Begin);
                if (stream.Read(buffer, 0, 4) == 4 && buffer[0] == 0xc5 && buffer[1] == 0xd0 && buffer[2] == 0xd3 &&
                    buffer[3] == 0xc6)
                {
                    // The header holds little-endian 32-bit values: the PostScript offset at byte
                    // 4 followed by its length, the WMF offset and length at 12 and 16, and the
                    // TIFF offset and length at 20 and 24.
                    stream.Seek(4, SeekOrigin.Begin);

                    if (stream.Read(buffer, 0, 4) == 4)
                    {
                        // Get offset and size for PostScript portion

                        ulong offset = ((ulong) (buffer[0]) + ((ulong) buffer[1]*256ul) + ((ulong) buffer[2]*65536ul) +
                                        ((ulong) buffer[3]*16777216ul));
                        // The offset is assembled little-endian, so bytes 0x20 0x00 0x00 0x00 give
                        // 32 and 0x00 0x01 0x00 0x00 give 256; zero means the section is absent.
                        if (offset != 0)
                        {
                            stream.Read(buffer, 0, 4);
                            try
                            {
                                // Get PostScript portion
                                stream.Seek((long) offset, SeekOrigin.Begin);
                                // A bounding box found in the PostScript section sets the bounds;
                                // a failure here clears them but still goes on to the previews.
                                StreamReader sr = new StreamReader(stream);

                                sr.ReadLine();
                                string line = sr.ReadLine();

                                while (line != null && line.StartsWith("%%"))
                                {
                                    if (line.StartsWith("%%BoundingBox: "))
                                    {
                                        line = line.Substring(15);

                                        TextReader tr = new StringReader(line);
                                        position = new Dalronia.Core.Rectangle2(ReadNumber(tr), ReadNumber(tr), ReadNumber(tr), ReadNumber(tr));
                                        break;
                                    }
                                    else
                                    {
                                        line = sr.ReadLine();
                                    }
                                }
                            }
                            catch
                            {
                                position = null;
                            }
                        }
                    }
                    // The TIFF section is tried first, and the WMF section at byte 12 is read only
                    // when no TIFF preview was built.
                    stream.Seek(20, SeekOrigin.Begin);

                    if (stream.Read(buffer, 0, 4) == 4)
                    {
                        // Get offset and size for Tiff portion
                        ulong offset = ((ulong) (buffer[0]) + ((ulong) buffer[1]*256ul) + ((ulong) buffer[2]*65536ul) +
                                        ((ulong) buffer[3]*16777216ul));
                        if (offset != 0)
                        {
                            stream.Read(buffer, 0, 4);
                            ulong size =
                                ((ulong) (buffer[0]) + ((ulong) buffer[1]*256ul) + ((ulong) buffer[2]*65536ul) +
                                 ((ulong) buffer[3]*16777216ul));
                            try
                            {
                                // Get Tiff
                                stream.Seek((long) offset, SeekOrigin.Begin);
                                Stream st = new MemoryStream((int) size);

                                byte[] sbuf = new byte[1024];
                                ulong readed = 0;
                                int count;
                                // Copies at most size bytes in chunks of up to 1024, stopping
                                // early if the file ends. A size of 2500 reads 1024, 1024 and then
                                // 452, and a size of 0 yields an empty stream. The copy is wrapped
                                // in a StreamSource together with the original source.
                                while ((count = stream.Read(sbuf, 0, System.Math.Min(1024, (int) (size - readed)))) > 0)
                                {
                                    st.Write(sbuf, 0, count);
                                    readed += (ulong) count;
                                    if (readed == size) break;
                                }
                                preview = new StreamImage(document,
                                                          new Dalronia.Core.Source.StreamSource
                                                              (st, true, source,
                                                               "Tiff preview"));
                            }
                            catch
                            {
                                preview = null;
                            }
                        }
                    }
                    // Falls back to the WMF section, using the same offset, length and copy steps.
                    if (preview == null)
                    {
                        // Get Wmf
                        stream.Seek(12, SeekOrigin.Begin);

                        if (stream.Read(buffer, 0, 4) == 4)
                        {
                            // Get offset and size for Wmf portion
                            ulong offset = ((ulong) (buffer[0]) + ((ulong) buffer[1]*256ul) + ((ulong) buffer[2]*65536ul) +
                                            ((ulong) buffer[3]*16777216ul));
                            if (offset != 0)
                            {
                                stream.Read(buffer, 0, 4);
                                ulong size =
                                    ((ulong) (buffer[0]) + ((ulong) buffer[1]*256ul) + ((ulong) buffer[2]*65536ul) +
                                     ((ulong) buffer[3]*16777216ul));
                                try
                                {
                                    // Get Wmf
                                    stream.Seek((long) offset, SeekOrigin.Begin);
                                    Stream st = new MemoryStream((int) size);

                                    byte[] sbuf = new byte[1024];
                                    ulong readed = 0;
                                    int i;
                                    while (
                                        (i =
                                         stream.Read(sbuf, 0, System.Math.Min(1024, (int) (size - readed)))) > 0)
                                    {
                                        st.Write(sbuf, 0, i);
                                        readed += (ulong) i;
                                        if (readed == size) break;
                                    }
                                    preview = new StreamImage(document,
                                                              new
                                                                  Dalronia.Core.Source.
                                                                  StreamSource(st, true,
                                                                               source,
                                                                               "WMF preview"));
                                }
                                catch
                                {
                                    preview = null;
                                }
                            }
                        }
                    }
                }

                // The preview gets the bounding box that was found, or null if none was read. Any
                // exception anywhere in the method yields null, which lets the registry try the
                // next format.
                if (preview != null) preview.Bounds = position;
                return preview;
            }
            catch { return null; }
        }

        public System.Collections.IDictionary Metadata
        {
            get { return null; }
        }

        #endregion
    }
}
