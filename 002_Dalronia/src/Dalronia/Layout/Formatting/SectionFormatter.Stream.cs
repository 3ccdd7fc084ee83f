namespace Dalronia.Layout.Formatting
{
    using System.IO;

    // The stream helper stands in a part of its own, without the base class, so that
    // Packaging.PackagePart, which calls it, does not need the rest of the formatter.
    internal partial class SectionFormatter
    {
        /// <summary>
        /// Non-seekable streams are copied to memory in 2 KB reads; the copy's position is left at
        /// its end, and a seekable input is returned as is.
        /// </summary>
        public static Stream EnsureSeekableStream(Stream source)
        {
            if (source == null)
            {
                return null;
            }
            if (source.CanSeek)
            {
                return source;
            }
            MemoryStream buffered = new MemoryStream();
            byte[] buffer = new byte[0x800];
            int count = 0;
            while ((count = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                buffered.Write(buffer, 0, count);
            }
            return buffered;
        }
    }
}
