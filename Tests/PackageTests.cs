/*
 * Writes a ZIP with one deflated entry and one stored entry through ZipOutputStream, then reads it
 * back with ZipArchive. The test checks each entry's compression method, size and content, and
 * that an absent name yields null. Put and Read carry UTF-8 text into and out of entries.
 */
using System.IO;
using System.Text;
using Xunit;
using ZipArchive = Zip.Archive.ZipArchive;
using ReadEntry = Zip.Archive.ZipEntry;
using WriteEntry = Dalronia.Filters.Zip.ZipEntry;
using Dalronia.Filters.Zip;

namespace Dalronia.Tests
{
    // The ZIP container that the XPS writer saves (ZipOutputStream) and the DOCX reader opens (ZipArchive).
    public class PackageTests
    {
        [Fact]
        public void PartsWrittenDeflatedAndStoredReadBackWithTheirContent()
        {
            // 2000 repeated characters compress well, so the deflated size must come out below the
            // real size.
            string body = new string('x', 2000) + "<Fixed/>";
            MemoryStream package = new MemoryStream();
            ZipOutputStream zip = new ZipOutputStream(package);
            // Keeps the MemoryStream open after zip.Close so it can be rewound and read.
            zip.IsStreamOwner = false;
            // The name is written with backslashes but looked up with forward slashes, so reading
            // it back depends on the writer storing it with slashes.
            Put(zip, new WriteEntry("Documents\\1\\Pages\\1.fpage"), body);
            WriteEntry stored = new WriteEntry("[Content_Types].xml");
            stored.CompressionMethod = CompressionMethod.Stored;
            Put(zip, stored, "<Types/>");
            zip.Close();

            package.Position = 0;
            ZipArchive archive = new ZipArchive(package);
            ReadEntry page = archive.GetEntry("Documents/1/Pages/1.fpage");
            // In ZIP, method 8 is Deflate and 0 is Stored.
            Assert.Equal(8, page.Method);
            Assert.True(page.CompressedSize < page.Size);
            Assert.Equal(body, Read(archive, page));
            ReadEntry types = archive.GetEntry("[Content_Types].xml");
            Assert.Equal(0, types.Method);
            Assert.Equal("<Types/>", Read(archive, types));
            Assert.Null(archive.GetEntry("missing.xml"));
        }

        private static void Put(ZipOutputStream zip, WriteEntry entry, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            zip.PutNextEntry(entry);
            zip.Write(data, 0, data.Length);
        }

        private static string Read(ZipArchive archive, ReadEntry entry)
        {
            // Disposing the reader also disposes the entry's input stream.
            using (StreamReader reader = new StreamReader(archive.GetInputStream(entry), Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }
}
