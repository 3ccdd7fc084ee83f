/*
 * Builds a PostScript document on top of the shared document context. The constructor reads PDF
 * export, font and image settings from the configuration, sets up a font provider with a font
 * filter and a post-render hook, and creates one resource writer that both CreatePage and AddPage
 * pass to their objects. Save writes that writer's output first, then each page in order, then a
 * trailer. Save needs at least one page added through AddPage.
 */
using System;
using System.IO;
using Dalronia.Drawing.Fonts;
using Dalronia.Drawing.Fonts2;
using Dalronia.Fonts;
using Dalronia.Drawing.Documents.PDF;
using Dalronia.Drawing.Images;
using Dalronia.Core;
using Dalronia.Drawing.Document.PDF;
using Dalronia.Xml;
using Dalronia.Xml.ElementTree;
namespace Dalronia.Drawing.Document.PostScript
{
using Rectangle2 = Dalronia.Core.Rectangle2;
    using FontInfo = Dalronia.Drawing.Fonts2.FontInfo;
    using String = System.String;
    using StreamWriter = System.IO.StreamWriter;
    using NameTable = Dalronia.Xml.NameTable;
    class PostScriptDocument : DocumentContext
    {
        PdfExportOptions options;
        PostScriptResourceWriter resources;
        Factory factory = new Factory(new NameTable(), new NameTable(), null);

        public PostScriptDocument(ProgressTracker progress, ConfigNode config, DocumentMerger merger)
            :
            base(null, merger)
        {
            Dalronia.Dom.Nodes.NodeTypes.Init();
            // The "pdf-output" child must be a PdfExportOptions, because the next line reads its
            // properties at once.
            options = config.GetChild("pdf-output") as PdfExportOptions;
            // Subsetting is requested only when both MakeSubsets and EmbedSystemFonts are set, and
            // non-Type1 fonts are allowed only when OnlyType1Fonts is false.
            Resources = new FontProvider((FontMatcher)null, options.Type1Fonts, !options.OnlyType1Fonts, options.EmbedSystemFonts, options.MakeSubsets && options.EmbedSystemFonts, progress, config);

            // With OnlyType1Fonts the font list is cleared rather than loaded from the
            // configuration, so only the entries added below can remain.
            if (options.OnlyType1Fonts) Resources.Fonts.Clear(true); else Resources.Fonts.Load(config);
            if (options.Type1Fonts)
            {
                FontConfig settings = config.GetChild("font") as FontConfig;
                System.Collections.ArrayList fonts = new System.Collections.ArrayList();
                // Adds fourteen FontItem entries, with codes 0 through 13, all built from the same
                // font settings.
                for (int i = 0; i < 14; i++)
                {
                    fonts.Add(new FontItem((PdfGlyphCode)i, settings.Settings));
                }
                Resources.Fonts.AddRange(fonts);                
            }

            // FilterEntry decides which fonts the provider accepts, and DisableLayoutPass runs on
            // each font when rendering completes.
            Resources.FontRequested += new NodePredicate(FilterEntry); ;               
            Resources.RenderCompleted +=new NodeAction(DisableLayoutPass);
            
            resources = new PostScriptResourceWriter(config, Resources, options);
            resources.Report = progress;
            if (config != null)
            {
                ImageSettings imageSettings = config.GetChild("image") as ImageSettings;
                // The resource writer's scale is capped at the maximum image resolution only when
                // image settings exist and downsampling is on.
                if (imageSettings != null && imageSettings.DownsampleImages)
                {
                    resources.Scale = imageSettings.MaxImageResolution;
                }
            }
        }

        public bool FilterEntry(FontInfo font)
        {
            // FontItem entries are rejected when Type1Fonts is off. Other fonts are accepted only
            // if their cached header is valid when EmbedSystemFontsAlways is set. Every other case
            // returns true.
            if (font is FontItem)
            {
                if (!options.Type1Fonts)
                    return false;
            }
            else if (options.EmbedSystemFontsAlways)
            {
                CachedFontInfo header = (CachedFontInfo)font;
                return header.IsValid;
            }
            return true;
        }

        public void DisableLayoutPass(IFont font)
        {
            font.IsFixedPitch = false;
        }

        public override PenStyle CreateStrokeStyle(bool reset)
        {
            PenStyle settings = base.CreateStrokeStyle(reset);
            
            // After the base builds the style, a reset clears every stroke flag and every text
            // flag.
            if (reset)
            {
                settings.StrokeSet = settings.LineCapSet = settings.DashArraySet = settings.LineJoinSet = settings.WidthSet = settings.MiterLimitSet = settings.FillSet = false;
                settings.Text.FontSet = settings.Text.SizeSet = settings.Text.CharSpacingSet = settings.Text.WordSpacingSet = settings.Text.HorizontalScaleSet = settings.Text.RiseSet = settings.Text.RenderModeSet = false;
            }
            
            return settings;
        }

        public override Page2 CreatePage(Rectangle2 bounds)
        {
            PatternContent page = new PatternContent(this, bounds, resources);
            pageObjects.Add(page);
            return page;
        }

        public override PageBase AddPage(Rectangle2 bounds)
        {
            PostScriptDocument2 file = new PostScriptDocument2(this, Pages.Count, bounds, resources);
            pageList.Add(file);
            return file;
        }

        public override void Save(Stream stream, String path, DocumentEncryption encryption, bool closeStream)
        {
            // An empty document is an error, not an empty file.
            if (Pages.Count == 0) throw new Core.Error("Can not save empty PS document.", null);
            // Deferred content is flushed first so every page is complete before anything is
            // written.
            FlushDeferred(true);
            if (Core.FloatBounds.IsEvaluation())
                foreach (PostScriptDocument2 page in Pages)
                    page.DrawBrandingLogo();
            // The resource writer receives the page count and writes before any page.
            resources.Save(stream, Pages.Count);
            foreach (PostScriptDocument2 page in Pages)
                page.WriteDocument(stream, false);

            // The trailer lines are written last, after all pages, and Flush pushes them to the
            // stream.
            StreamWriter writer = new StreamWriter(stream);
            writer.WriteLine();
            writer.WriteLine("%%Trailer");
            writer.WriteLine("end");
            writer.WriteLine("%%EOF");
            writer.Flush();
        }
    }
}
