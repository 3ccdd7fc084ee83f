/*
 * Keeps an unrecognised table as its source stream and copies the bytes out verbatim on save.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.IO;

// ReSharper disable once CheckNamespace
namespace Dalronia.Fonts
{
    internal class UnknownTable : IFontWriter
    {
        private Stream stream;

        public UnknownTable(Stream stream)
        {
            this.stream = stream;
        }

        public Stream Stream
        {
            get { return stream; }
        }

        public void Save(Stream stream, IFontInfo collector)
        {
            // Rewinding first makes every save copy the whole stream. This needs a seekable stream
            // and leaves it positioned at its end.
            this.stream.Seek(0, SeekOrigin.Begin);
            byte[] bytes = new byte[this.stream.Length];
            this.stream.Read(bytes, 0, (int)bytes.Length);
            stream.Write(bytes, 0, (int)bytes.Length);
        }

        public double Version
        {
            get { return 0; }
        }
    }
}
