/*
 * Sets up one part of the rendering system per call, chosen by a short name. Most names register
 * one document or image format with the shared ImageImporterRegistry, and one initialises the
 * cached font data. Each registration happens only when its name is invoked, so the caller decides
 * which formats exist and in what order they are registered.
 */
using System.Windows.Forms;

using Dalronia.Drawing.Document.Faces;
using Dalronia.Drawing.Document.Rendering.Images;
using Dalronia.Drawing.Document.Vml;

using Dalronia.Xml.FO.Formatting;

using Dalronia.SVG;
using Dalronia.WordML;
using Dalronia.MathML;
using Dalronia.Fonts;

using XhtmlPlugins;
using RasterImageFormat = Dalronia.Drawing.Document.Faces.MetafileImageLoader;

internal class ActionDispatcher
{
	/// <summary>
	/// Always returns null, whatever the name. A name with no matching case does nothing, so an
	/// unrecognised name fails silently rather than throwing.
	/// </summary>
	public static object Invoke(string name)
	{
		switch (name)
		{
			// Runs CachedFontInfo.Init instead of registering an importer.
			case "a":
				CachedFontInfo.Init();
				return null;
			case "b":
				ImageImporterRegistry.Instance.Register(new FoDocumentType());
				return null;
			case "c":
				ImageImporterRegistry.Instance.Register(new SvgFormat());
				return null;
			case "d":
				ImageImporterRegistry.Instance.Register(new Word2003XmlHandler());
				break;
			case "e":
				ImageImporterRegistry.Instance.Register(new XhtmlDocumentHandler());
				break;
			case "f":
				ImageImporterRegistry.Instance.Register(new MathMlFormat());
				break;
			case "g":
				ImageImporterRegistry.Instance.Register(new RasterImageFormat());
				break;
			case "h":
				ImageImporterRegistry.Instance.Register(new EpsImporter());
				break;
			case "i":
				ImageImporterRegistry.Instance.Register(new Word2007DocXFormat());
				break;
			case "k":
				ImageImporterRegistry.Instance.Register(new Word2007XmlFormat());
				break;
			case "l":
				ImageImporterRegistry.Instance.Register(new VmlImageFormat());
				break;
		}
		return null;
	}
}
