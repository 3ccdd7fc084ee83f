/*
 * Font family whose URI points at an in-memory stream made from a related package part. GetUri
 * follows the relationship named by partId and passes the target part's compressed stream, with
 * fontKey parsed as a Guid (so it must be in Guid form), through FontFileEncoder.EncryptFull. The
 * result is registered with a ResourceResolver, and each call builds a new stream.
 */
namespace Dalronia.Formatting.Uris
{
    using Dalronia.Fonts;
    using Dalronia.Packaging;
    using System;
    using System.IO;
    using URI = Dalronia.IO.URI;
    internal class FontAttribute : UriFontFamily
    {
        private string fontKey;
        private string partId;
        private PackagePart part;
        private FontStyleKind styleKind;

        public FontAttribute(string name, string fontKey, string partId, FontStyleKind styleKind, PackagePart part) : base(name)
        {
            this.fontKey = fontKey;
            this.styleKind = styleKind;
            this.partId = partId;
            this.part = part;
        }

        public override URI GetUri()
        {
            Stream stream = new MemoryStream();
            FontFileEncoder.EncryptFull(this.part.Relationships[this.partId].GetTargetPart().CompressedStream, stream, new Guid(this.fontKey));
            return new Dalronia.IO.ResourceResolver(this.part.Package.Options.Synchronized).Create(stream);
        }
    }
}
