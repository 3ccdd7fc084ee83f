/*
 * Reads an AFM font metrics file once, when the object is built, and keeps the font bounding box
 * plus, for each character code, its advance width and glyph bounding box. The constructor opens
 * the file read-only, allocates the three tables and calls Parse. Parse scans with an AfmReader
 * and rewinds the stream before each top-level keyword search.
 */
using System;
using System.Collections;
using System.IO;

using Dalronia.Core;

namespace Dalronia.Fonts
{
    class AfmFontMetrics
    {
        private Hashtable boundingBoxes;
        private int[] fontBBox;
        private Hashtable charWidths;

        /// <summary>
        /// The file stream is closed once parsing ends, and the filled tables stay in memory.
        /// </summary>
        public AfmFontMetrics(string path)
        {
            using (Stream stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                boundingBoxes = new Hashtable();
                charWidths = new Hashtable();
                fontBBox = new int[4];
                Parse(stream);
            }
        }

        public Hashtable BoundingBoxes
        {
            get {return boundingBoxes;}
        }

        public Hashtable CharWidths
        {
            get {return charWidths;}
        }

        public int[] FontBoundingBox
        {
            // Returns a copy, so callers cannot change the stored box.
            get {return (int[]) fontBBox.Clone();}
        }

        private void Parse(Stream stream)
        {
            if (stream == null)
                return;
            int count;
            long[] box;
            int u, n;
            long code;
            AfmReader reader = new AfmReader(stream);
            // Rewinding puts the stream at the start of the file before each keyword search.
            stream.Seek(0L, SeekOrigin.Begin);
            object o = new object();
            if (reader.FindKeyword("FontBBox"))
            {
                // Each of the four values is an integer, or a real number truncated to int; any
                // other token gives 0.
                for (u = 0; u < 4; u++)
                {
                    reader.ReadToken(ref o);
                    if (o.GetType().Equals(typeof(System.Int64)))
                        fontBBox[u] = (int) (Int64) o;
                    else if (o.GetType().Equals(typeof(System.Double)))
                        fontBBox[u] = (int) (Double) o;
                    else
                        fontBBox[u] = 0;
                }
            }
            stream.Seek(0L, SeekOrigin.Begin);
            if (reader.FindKeyword("StartCharMetrics"))
            {
                if (reader.ReadToken(ref o) == AfmReader.AfmToken.Number)
                {
                    // Exactly count entries are read, and an entry whose code is -1 is skipped but
                    // still counts toward count.
                    count = (int) (Int64) o;
                    for (u = 0; u < count; u++)
                    {
                        reader.FindKeyword("C");
                        // If the token after C is not a number, the reader searches for the next C
                        // and uses the token after it; the WX and B reads below retry the same
                        // way.
                        if (reader.ReadToken(ref o) != AfmReader.AfmToken.Number)
                        {
                            reader.FindKeyword("C");
                            reader.ReadToken(ref o);
                        }
                        if ((Int64) o == (Int64) (-1))
                            continue;
                        code = (Int64) o;
                        box = new long[4];
                        reader.FindKeyword("WX");
                        if (reader.ReadToken(ref o) != AfmReader.AfmToken.Number)
                        {
                            reader.FindKeyword("WX");
                            reader.ReadToken(ref o);
                        }
                        // Keys are boxed Int64 codes, so lookups must use long keys such as
                        // CharWidths[65L]; an int key 65 finds nothing.
                        charWidths[code] = (Int64) o;

                        reader.FindKeyword("B");
                        for (n = 0; n < 4; n++)
                        {
                            if (reader.ReadToken(ref o) != AfmReader.AfmToken.Number)
                            {
                                reader.FindKeyword("B");
                                reader.ReadToken(ref o);
                            }
                            box[n] = (Int64) o;
                        }
                        // The box holds the four B numbers in file order.
                        boundingBoxes[code] = box;
                    }
                }
            }
        }
    }
}
