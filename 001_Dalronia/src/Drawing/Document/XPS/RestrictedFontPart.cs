/*
 * Writes one font as a ZIP entry of the package. SaveTo serialises a TrueType or OpenType font
 * into memory, subset to the glyph map when the font is a subset, XORs the first 32 bytes with key
 * bytes chosen by _keyOrder, and copies the rest in 2048-byte blocks. The part reports itself as a
 * font resource with a fixed relationship-type string, and WriteXml adds no markup.
 */
using System;
using System.IO;
using System.Xml;
using Dalronia.Filters.Zip;
using Dalronia.Drawing.Fonts;
using Dalronia.Fonts;

namespace Dalronia.Drawing.Document.XPS
{
	/// <exclude/>
	/// <remarks>
	/// http://msdn2.microsoft.com/en-us/library/ms741829.aspx
	/// </remarks>
	internal class RestrictedFontPart : IXpsResource
	{
		/// <summary>
		/// Holds 32 indices, one for each leading byte of the font, and the largest is 15, so the
		/// key must be at least 16 bytes long.
		/// </summary>
		private static readonly int[] _keyOrder = new int[] { 15, 14, 13, 12, 11, 10, 9, 8, 6, 7, 4, 5, 0, 1, 2, 3, 15, 14, 13, 12, 11, 10, 9, 8, 6, 7, 4, 5, 0, 1, 2, 3 };

		private byte[] _deobfuscationKey;
		private string _uri;

		private IFont _font;
		public RestrictedFontPart(IFont font, string uri, byte[] deobfuscationKey)
		{
			_font = font;
			_uri = uri;
			_deobfuscationKey = deobfuscationKey;
		}

		public ResourceKind Type
		{
			get
			{
				return ResourceKind.Font;
			}
		}

		public string Uri
		{
			get
			{
				return "http://schemas.microsoft.com/xps/2005/06/restricted-font";
			}
		}

		public string Path
		{
			get
			{
				return _uri;
			}
			set
			{
				_uri = value;
			}
		}

		public void SaveTo(ZipOutputStream output)
		{
            if (_uri != null)
            {
                // The first character of _uri is dropped to form the entry name, so _uri must be
                // at least one character long.
                ZipEntry entry = new ZipEntry(_uri.Substring(1));
                entry.CompressionMethod = CompressionMethod.Deflated;
                output.PutNextEntry(entry);

                MemoryStream stream = new MemoryStream();
                if (_font is FontFile)
                {
                    string type = (_font.Metrics as FontFile2).FormatName;
                    if (type == "TrueType")
                    {
                        TrueTypeFont builder = (_font.Metrics as FontFile2).GetTrueTypeFont();
                        if ((_font as FontFile).IsSubset)
                            builder.CreateSubset((_font as FontFile).GlyphIndexMap);

                        builder.Save(stream);
                    }
                    else if (type == "OpenType")
                    {
                        OpenTypeFont builder = (_font.Metrics as FontFile2).GetOpenTypeFont();
                        if ((_font as FontFile).IsSubset)
                            builder.BuildSubsetIndex((_font as FontFile).GlyphIndexMap);

                        builder.Save(stream);
                    }

                    stream.Position = 0;
                    byte[] buffer = new byte[32];
                    // A font of fewer than 32 bytes, a format other than the two handled, or a
                    // font that is not a FontFile leaves an empty but still closed entry.
                    if (stream.Read(buffer, 0, 32) == 32)
                    {
                        int key = 0;
                        foreach (int index in _keyOrder)
                            buffer[key++] ^= _deobfuscationKey[index];

                        output.Write(buffer, 0, 32);

                        byte[] buffer2 = new byte[2048];
                        int count;
                        while ((count = stream.Read(buffer2, 0, buffer2.Length)) != 0)
                            output.Write(buffer2, 0, count);
                    }
                }

                stream.Close();
                output.CloseEntry();
            }
		}

		/// <summary>
		/// Returns false and writes nothing, so this part adds no XML to the resource dictionary.
		/// </summary>
		public bool WriteXml(XmlTextWriter output)
		{
			return false;
		}
	}
}
