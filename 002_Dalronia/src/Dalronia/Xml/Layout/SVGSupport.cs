/*
 * Converts an SVG element tree into a one-page PageSet and sets up the configuration settings for
 * SVG input. Process builds a document object model (DOM) for the element with ContentParser and
 * ContentWriter, applies the target configuration, and works out a drawing box from the page
 * margins when the caller gives none. It then draws through a DrawingContext visitor between
 * BeginItem and SkipItem. SvgInputSettings adds one boolean option to the "svg-input"
 * configuration section.
 */
using Dalronia.Collections;
using Dalronia.Configuration;
using Dalronia.IO;
using Dalronia.Publisher;
using Dalronia.Publisher.Paging;
using Dalronia.Publisher.Rendering;
using Dalronia.Xml.Css;
using Dalronia.Xml.Svg.Elements;

namespace Dalronia.Xml.Layout {
	using AttributeNameTable = Dalronia.Xml.Styles.PropertyRegistry;
	using ElementDefinition = Dalronia.Xml.QualifiedName;
	using AttributeNames = Dalronia.Xml.Svg.SvgSchema;
    /// <summary>
    /// Acts as a processor that maps the "svg" tag onto the SVG namespace tag, advertises the
    /// "image/svg+xml" alias and attaches only the bookmark operation. All three values are built
    /// once in the constructor, and each call returns the same instance.
    /// </summary>
    internal class SvgImporter : IProcessor, INamedItem {
        internal readonly AttributeNames Constants;
        readonly TagTable Names;
        readonly AttributeNameTable XmlNames;
        readonly ResourceResolver ioProvider;
        readonly TagMap<Tag, Tag> MapTable;
        readonly ElementDefinition[] categorizedOperations;
        readonly string[] mimeTypes = new string[] { "image/svg+xml" };
        public SvgImporter(PublisherContext setting) {
            Names = setting.QualifiedNames;
            Constants = new AttributeNames(Names);
            XmlNames = setting.Context;
            MapTable = new TagMap<Tag, Tag> {
                {Names.GetTag("svg"), Names.GetTag("http://www.w3.org/2000/svg")}
            };
            categorizedOperations = new ElementDefinition[] { Constants.OperationBookmark };
            ioProvider = setting.IOProvider;
        }
        public string Name { get { return processorName; } }
        public bool IsEnabled { get { return true; } }
        public ElementDefinition[] Attachments { get { return categorizedOperations; } }
        public string[] Aliases { get { return mimeTypes; } }
        TagMap<Tag, Tag> IProcessor.Mappings { get { return MapTable; } }
        public PageSet Process(IXmlNode contextElement, StyleSheet styleSheet, IRenderContext renderContext, Log log, BoundingBox mediaOverride) {
            // The parser and writer are rebuilt on every call. The parsed content is written into
            // the store of the context element's own tree, with parsing scope All.
            ContentParser parser = new ContentParser(Names, XmlNames.NameResolver);
            ContentWriter domBuilder = new ContentWriter(contextElement.Tree.Store, Constants.Definitions, parser);
            domBuilder.Write(contextElement, ParseScope.All, false);
            // The element must be a TextScope, or this cast throws InvalidCastException. The DOM
            // is written first so that configuration is applied to the parsed content.
            TextScope svgElement = (TextScope)contextElement;
            svgElement.ApplyConfiguration(renderContext.Target.Configuration);

            // Without an override, the drawing box is the page minus its margins. For example,
            // width 600 with margins 50 and 50 gives a box 500 wide starting at x = 50, and the
            // same rule applies to the height.
            if (mediaOverride == null) {
                Dalronia.Publisher.Configuration.PageSettings publMedia =
                    (Dalronia.Publisher.Configuration.PageSettings)renderContext.Target.Configuration[PageSetting.PageSettings];
                mediaOverride = new BoundingBox(
                    publMedia.LeftMargin,
                    publMedia.TopMargin,
                    publMedia.Width - publMedia.LeftMargin - publMedia.RightMargin,
                    publMedia.Height - publMedia.TopMargin - publMedia.BottomMargin);
            }

            PageSet result = new PageSet(contextElement.Tree.Source);
            // The page starts with a null BBox so that the check after drawing can tell whether
            // drawing set a box.
            PageContext svgDocument = new PageContext(result, (BoundingBox)null);
            result.Pages.Add(svgDocument);
            // The state returned here is handed back to SkipItem at the end, so the item is closed
            // even when there is no destination to draw into.
            int restoreState = renderContext.BeginItem(null, svgDocument);
            if (renderContext.Dest != null) {
                // The destination position is saved before drawing and restored afterwards, so the
                // caller's write position is unchanged.
                int pos = renderContext.Dest.GetPosition();
                DrawingContext processor = new DrawingContext(renderContext.Dest, mediaOverride, log, ioProvider, contextElement.Tree.Source, 0, Constants) { CurrentStyle = result };
                // The category builder receives the processor before Accept starts the traversal
                // of the element tree.
                svgElement.CategoryBuilder.Context = processor;
                svgElement.Accept(processor);
                renderContext.Dest.SetPosition(pos);

                // If drawing never assigned a box to the single page, the page takes the
                // destination's bounding box.
                if (result.Pages[0].BBox == null) {
                    svgDocument.BBox = renderContext.Dest.BBox;
                }
            }
            renderContext.SkipItem(restoreState);
            return result;
        }
        public static string processorName = "SVG";
    }

}

namespace Dalronia.Publisher.Configuration {
	/// <summary>
	/// Provides configuration settings for the SVG input.
	/// </summary>
	internal class SvgInputSettings : ConfigurableBase {
        /// <summary>
        /// Keyed "print-not-found" and static, so all instances share one option definition; each
        /// instance reads and writes its own value through GetValue(this) and SetValue(this).
        /// </summary>
        static readonly BooleanOption propertyPrintNotFoundImages = new BooleanOption("print-not-found", 0, true) {
            DisplayName = "Print Not Found Images", Description = "Indicates wether not-found images are printed or not.", Category = "General"
        };
        static readonly ConfigurableProperty[] declaredProperties = new ConfigurableProperty[] {
			propertyPrintNotFoundImages
		};

		/// <summary>
		/// Initializes a new instance of the <c>SvgInputSettings</c> class.
		/// </summary>
		public SvgInputSettings() : base("svg-input") { }

        /// <summary>
        /// Passes the source instance to the base class under the same "svg-input" section name.
        /// </summary>
        public SvgInputSettings(SvgInputSettings original) : base("svg-input", original) { }

        /// <summary>
        /// Indicates wether not-found images are printed or not.
        /// </summary>
        public bool PrintNotFoundImages {
            get { return propertyPrintNotFoundImages.GetValue(this); }
            set { propertyPrintNotFoundImages.SetValue(this, value); }
        }

		/// <inheritdoc/>
		protected override ConfigurableProperty[] Properties { get { return declaredProperties; } }
        /// <summary>
        /// Properties and PropertyList return the same array, so this class adds exactly one
        /// option.
        /// </summary>
        protected override ConfigurableProperty[] PropertyList { get { return declaredProperties; } }
    }
}
