/*
 * Supplies a font family whose data comes from a package part. CreateFontData follows the
 * relationship named by font_key to its target part and runs that content through
 * FontFileTransform.TransformAlternate into a new memory stream, keyed by the GUID parsed from
 * font_map.
 */
using System;
using System.IO;
using System.Xml;
using Dalronia.Xml;
using Dalronia.Packaging;
using Dalronia.Fonts;

namespace Dalronia.Layout.Formatting.Fonts
{
	public class EmbeddedFontFamily : Dalronia.Fonts.ProvidedFontFamily
	{
		string font_map;
		string font_key;
		PackagePart package;
		FontStyleFlags fontStyle;
		
		public EmbeddedFontFamily(string fontFaceName_in, string font_map, string font_key, FontStyleFlags fontStyle, PackagePart package)
			: base(fontFaceName_in)
		{
		    this.font_map = font_map;
		    this.fontStyle = fontStyle;
		    this.font_key = font_key;
		    this.package = package;
		}

		public override FontSource CreateFontData()
		{
            Stream stream = new MemoryStream();
			// new Guid throws FormatException when font_map is not a GUID string.
			Dalronia.Fonts.FontFileTransform.TransformAlternate(package.Relationships[font_key].GetTargetPart().ContentStream, stream, new Guid(font_map));
			return  new FontSource(package.Package.Name, null, false, stream);
		}
	}
}
