/*
 * Nested helper types for the partial Tiff class: singly linked node types chained through Next, a
 * row-decode callback signature, a color mode enum and a delegate that acts on a Tiff.
 */
using System;


namespace Imaging.Codecs.Tiff
{
    internal partial class Tiff : IDisposable
    {
        private class Link
        {
            public Tiff.Link Next;
            public n2B46 Payload;
        }
        private class TagEntry
        {
            public Tiff.TagEntry Next;
            public object Value;
            public string Key;
        }

        public delegate void RowDecodeCallback(byte[] data, int offset, int[] runs,
            int runCount, int width, int row);
        internal enum ColorMode
        {
            /// <summary>
            /// Being zero, Unspecified is the value of any ColorMode field not yet assigned.
            /// </summary>
            Unspecified = 0,
            Option1 = 1,
            Option2 = 2,
            Option3 = 3,
            Option4 = 4,
        }

        public delegate void TiffAction(Tiff tiff);
    }
}
