/*
 * Gathers the per-format option objects used when converting XML input to PDF and exposes them as
 * one configuration node. Each constructor builds ten child option objects in an order that lets
 * later ones receive earlier ones. Some constructors then load saved settings from a source, file
 * path or stream through ConfigNode.Load. Loading and saving pass one root element to each child
 * in turn, and GetChild maps the same config keys used on the properties to those children.
 * Attribute-tagged private methods supply dynamic type-descriptor answers for the nested option
 * properties.
 */
namespace Dalronia.Xml2PDF
{
	using System;
	using System.ComponentModel;
	using System.Globalization;

	using System.IO;
	using System.Xml;

	using Dalronia.Xml.FO;
	using Dalronia.Drawing;


    #region Configuration and serialization support
    using System.Xml.XPath;
    using Dalronia.Core;

	#endregion

	/// <summary>
	/// Root configuration node. Each child field is passed to ConfigNode.Load and Save, so each
	/// child is itself a ConfigNode.
	/// </summary>
	internal class Xml2PdfOptions : ConfigNode
    {
		private Dalronia.Drawing.Document.PageSetup page;

		private Dalronia.Drawing.Fonts.FontConfig fonts;
		private Dalronia.SVG.SvgOptions svg;
		private Dalronia.HtmlToFo.XhtmlConfig xhtml;
		private Dalronia.WordML.WordOptions word;
		private Dalronia.MathML.MathMLFontSettings mathMl;
		private Dalronia.Xml.FO.Formatting.FoOptions fo;
		private Dalronia.Drawing.Images.ImageSettings image;
		private Dalronia.Drawing.Document.PDF.PdfExportOptions pdf;
		private Dalronia.Drawing.Document.AltXml.AltOutputSettings alt;

        public Xml2PdfOptions()
        {

            // Runs before any option object is built; the file, stream and source constructors
            // repeat this step and the same build sequence.
            Dalronia.Fonts.CachedFontInfo.Init();

            // page must exist before xhtml and fo, and fonts before svg and fo, because their
            // constructors take them; image comes before pdf for the same reason.
            page = new Dalronia.Drawing.Document.PageSetup();
		    fonts = new Dalronia.Drawing.Fonts.FontConfig();
			svg = new Dalronia.SVG.SvgOptions(fonts);
						  
			xhtml = new Dalronia.HtmlToFo.XhtmlConfig(Page);
			// WordOptions receives this whole options object rather than a single child.
			word = new Dalronia.WordML.WordOptions(this);
			mathMl = new Dalronia.MathML.MathMLFontSettings();
            fo = new Dalronia.Xml.FO.Formatting.FoOptions(Page, Fonts);
			image = new Dalronia.Drawing.Images.ImageSettings();
			pdf = new Dalronia.Drawing.Document.PDF.PdfExportOptions(image);
			alt = new Dalronia.Drawing.Document.AltXml.AltOutputSettings();
        }

        public Xml2PdfOptions(Source source)
        {

            Dalronia.Fonts.CachedFontInfo.Init();

			page = new Dalronia.Drawing.Document.PageSetup();
		    fonts = new Dalronia.Drawing.Fonts.FontConfig();
			svg = new Dalronia.SVG.SvgOptions(fonts);
						  
			xhtml = new Dalronia.HtmlToFo.XhtmlConfig(Page);
			word = new Dalronia.WordML.WordOptions(this);
			mathMl = new Dalronia.MathML.MathMLFontSettings();
			fo = new Dalronia.Xml.FO.Formatting.FoOptions(Page, Fonts);
			image = new Dalronia.Drawing.Images.ImageSettings();
			pdf = new Dalronia.Drawing.Document.PDF.PdfExportOptions(image);
			alt = new Dalronia.Drawing.Document.AltXml.AltOutputSettings();

			// Runs after every child exists and before the source is loaded.
			Xml2PDFConnector.Init();
            // Goes through ConfigNode.Load(Source), so a source that yields no reader leaves the
            // defaults built above.
            Load(source);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Xml2PdfOptions"/> class.
        /// </summary>
        /// <param name="pathToFile">The config file path.</param>
        public Xml2PdfOptions(string pathToFile)
        {

            Dalronia.Fonts.CachedFontInfo.Init();

			page = new Dalronia.Drawing.Document.PageSetup();
		    fonts = new Dalronia.Drawing.Fonts.FontConfig();
			svg = new Dalronia.SVG.SvgOptions(fonts);
						  
			xhtml = new Dalronia.HtmlToFo.XhtmlConfig(Page);
			word = new Dalronia.WordML.WordOptions(this);
			mathMl = new Dalronia.MathML.MathMLFontSettings();
			fo = new Dalronia.Xml.FO.Formatting.FoOptions(Page, Fonts);
			image = new Dalronia.Drawing.Images.ImageSettings();
			pdf = new Dalronia.Drawing.Document.PDF.PdfExportOptions(image);
			alt = new Dalronia.Drawing.Document.AltXml.AltOutputSettings();

            // The path is expanded to a full path against the current directory, and the source is
            // disposed once loading finishes or throws.
            using(Source source = new Source.FileSource(new FileInfo(pathToFile).FullName, null))
                Load(source);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Xml2PdfOptions"/> class.
        /// </summary>
        /// <param name="configStream">The config file stream.</param>
        public Xml2PdfOptions(Stream configStream)
        {

            Dalronia.Fonts.CachedFontInfo.Init();

			page = new Dalronia.Drawing.Document.PageSetup();
		    fonts = new Dalronia.Drawing.Fonts.FontConfig();
			svg = new Dalronia.SVG.SvgOptions(fonts);
						  
			xhtml = new Dalronia.HtmlToFo.XhtmlConfig(Page);
			word = new Dalronia.WordML.WordOptions(this);
			mathMl = new Dalronia.MathML.MathMLFontSettings();
			fo = new Dalronia.Xml.FO.Formatting.FoOptions(Page, Fonts);
			image = new Dalronia.Drawing.Images.ImageSettings();
			pdf = new Dalronia.Drawing.Document.PDF.PdfExportOptions(image);
			alt = new Dalronia.Drawing.Document.AltXml.AltOutputSettings();

            // The source wrapping configStream is disposed once loading finishes or throws.
            using(Source source = new Source.StreamSource(configStream, false, null, null))
                Load(source);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Xml2PdfOptions"/> class.
        /// </summary>
        /// <param name="initialConfig">Initial configuration.</param>
        public Xml2PdfOptions(Xml2PdfOptions initialConfig)
		{

            Parent2 = initialConfig;

			// Each child is built from its counterpart in initialConfig. page and fonts come first
			// because the svg, xhtml and fo copies below take the new instances, not those held by
			// initialConfig.
			page = new Dalronia.Drawing.Document.PageSetup(initialConfig.Page);
		    fonts = new Dalronia.Drawing.Fonts.FontConfig(initialConfig.Fonts);
			svg = new Dalronia.SVG.SvgOptions(fonts, initialConfig.Svg);
						  
			xhtml = new Dalronia.HtmlToFo.XhtmlConfig(Page, initialConfig.Xhtml);
			// WordOptions again receives this new object, together with the WordML settings from
			// initialConfig.
			word = new Dalronia.WordML.WordOptions(this, initialConfig.WordML);
			mathMl = new Dalronia.MathML.MathMLFontSettings(initialConfig.MathMl);
			fo = new Dalronia.Xml.FO.Formatting.FoOptions(Page, Fonts, initialConfig.Fo);
			image = new Dalronia.Drawing.Images.ImageSettings(initialConfig.Image);
			pdf = new Dalronia.Drawing.Document.PDF.PdfExportOptions(image, initialConfig.PDF);
			alt = new Dalronia.Drawing.Document.AltXml.AltOutputSettings(initialConfig.Alt);
		}

        /// <summary>
        /// Default page layout.
        /// </summary>
        [
            DynamicTypeDescriptor.ConfigKey(Key = "page"),
            DisplayName("Page Options"),
            Category("General Options"),
            Description("Default page options"),
            RefreshProperties(RefreshProperties.All)
        ]
        public Dalronia.Drawing.Document.PageSetup Page {
            get { return page; }
            // Copies values into the existing page object instead of replacing it, so the instance
            // given to xhtml and fo at construction stays the one this property returns.
            set { page.CopyFrom(value); }
        }


        /// <summary>
        /// Like the option properties after it, Fonts has no setter; its settings change through
        /// the returned object or through Load.
        /// </summary>
        [
            DynamicTypeDescriptor.ConfigKey(Key = "font"),
            DisplayName("Fonts Options"),
            Category("General Options"),
            Description("Fonts options"),
            TypeConverter(typeof(ExpandableObjectConverter))
        ]
        public Dalronia.Drawing.Fonts.FontConfig Fonts {
            get { return fonts; }
        }
        [
            DynamicTypeDescriptor.ConfigKey(Key = "svg"),
            DisplayName("SVG Options"),
            Category("Input Formats"),
            Description("SVG options"),
            TypeConverter(typeof(ExpandableObjectConverter))
        ]
        public Dalronia.SVG.SvgOptions Svg {
            get { return svg; }
        }

        [
            DynamicTypeDescriptor.ConfigKey(Key = "xhtml"),
            DisplayName("XHTML Options"),
            Category("Input Formats"),
            Description("XHTML options"),
            TypeConverter(typeof(ExpandableObjectConverter))			
        ]
        public Dalronia.HtmlToFo.XhtmlConfig Xhtml {
            get { return xhtml; }
        }

        [
            DynamicTypeDescriptor.ConfigKey(Key = "word"),
            DisplayName("WordML Options"),
            Category("Input Formats"),
            Description("WordML options"),
            TypeConverter(typeof(ExpandableObjectConverter))
        ]
        public Dalronia.WordML.WordOptions WordML {
            get { return word; }
        }

        [
            DynamicTypeDescriptor.ConfigKey(Key = "mathml"),
            DisplayName("MathML Options"),
            Category("Input Formats"),
            Description("MathML options"),
            TypeConverter(typeof(ExpandableObjectConverter))
        ]
        public Dalronia.MathML.MathMLFontSettings MathMl {
            get { return mathMl; }
        }
        [
            DynamicTypeDescriptor.ConfigKey(Key = "fo"),
            DisplayName("XSL-FO Options"),
            Category("Input Formats"),
            Description("XSL-FO options"),
            TypeConverter(typeof(ExpandableObjectConverter))			
        ]
        public Dalronia.Xml.FO.Formatting.FoOptions Fo {
            get { return fo; }
        }

        [
            DynamicTypeDescriptor.ConfigKey(Key = "image"),
            DisplayName("Image Processing"),
            Category("General Options"),
            Description("Image processing options"),
            TypeConverter(typeof(ExpandableObjectConverter))
        ]
        public Dalronia.Drawing.Images.ImageSettings Image {
            get { return image; }
        }

        [
            DynamicTypeDescriptor.ConfigKey(Key = "pdf-output"),
            DisplayName("PDF Options"),
            Category("Optput Formats"),
            Description("PDF output options"),
            TypeConverter(typeof(ExpandableObjectConverter))
        ]
        public Dalronia.Drawing.Document.PDF.PdfExportOptions PDF {
            get { return pdf; }
        }

        /// <summary>
        /// Browsable(false) hides the alt output options from property browsing, while the
        /// alt-output key is still loaded, saved and returned by GetChild.
        /// </summary>
        [
            DynamicTypeDescriptor.ConfigKey(Key = "alt-output"),
            DisplayName("Alt Options"),
            Category("Optput Formats"),
            Description("Alt output options"),
            Browsable(false),
            TypeConverter(typeof(ExpandableObjectConverter))			
        ]
        public Dalronia.Drawing.Document.AltXml.AltOutputSettings Alt {
            get { return alt; }
        }

		/// <summary>
		/// The cases match the ConfigKey values on the properties above. Any other key, including a
		/// different letter case, returns null.
		/// </summary>
		public override ConfigNode GetChild(string name)
		{
		    switch(name)
			{
			case "page":
				return page;
			case "font":
                return fonts;
			case "image":
				return image;
			case "svg":
				return svg;
			case "fo":
				return fo;
			case "pdf-output":
				return pdf;
			case "alt-output":
				return alt;
			case "word":
				return word;
			case "xhtml":
				return xhtml;
			case "mathml":
				return mathMl;
			}
			return null;
		}

		/// <summary>
		/// Every child receives the same root element, in the fixed order page, fonts, image, svg,
		/// fo, pdf, alt, word, xhtml, mathml. The static Load helper is what reaches each child's
		/// protected Load.
		/// </summary>
		protected override void Load(ConfigNode.ConfigElement element)
		{
            Load(page, element);
            Load(fonts, element);
            Load(image, element);
            Load(svg, element);
            Load(fo, element);

            Load(pdf, element);
            Load(alt, element);

            Load(word, element);
            Load(xhtml, element);
			Load(mathMl, element);
		}
		
		/// <summary>
		/// Visits the children in the same order as loading, all writing into the one root element
		/// that ConfigNode.Save then serializes.
		/// </summary>
		protected override void Save(ConfigNode.ConfigElement element)
		{
            Save(page, element);
            Save(fonts, element);
            Save(image, element);
            Save(svg, element);
            Save(fo, element);

            Save(pdf, element);
            Save(alt, element);
            Save(word, element);
            Save(xhtml, element);
			Save(mathMl, element);
		}
		
        /// <summary>
        /// Registered for nine keys, all but page. A string source gives result true and a true
        /// return; any other source type gives false for both.
        /// </summary>
        [
        DynamicTypeDescriptor.DynamicMember(PropertyName = "image", ConverterRole = DynamicTypeDescriptor.ConverterMember.CanConvertFrom),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "font", ConverterRole = DynamicTypeDescriptor.ConverterMember.CanConvertFrom),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "svg", ConverterRole = DynamicTypeDescriptor.ConverterMember.CanConvertFrom),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "fo", ConverterRole = DynamicTypeDescriptor.ConverterMember.CanConvertFrom),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "pdf-output", ConverterRole = DynamicTypeDescriptor.ConverterMember.CanConvertFrom),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "alt-output", ConverterRole = DynamicTypeDescriptor.ConverterMember.CanConvertFrom),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "word", ConverterRole = DynamicTypeDescriptor.ConverterMember.CanConvertFrom),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "mathml", ConverterRole = DynamicTypeDescriptor.ConverterMember.CanConvertFrom),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "xhtml", ConverterRole = DynamicTypeDescriptor.ConverterMember.CanConvertFrom)
        ]
        private bool CanConvertFrom(PropertyDescriptor descriptor, ITypeDescriptorContext context, Type sourceType, out bool result)
        {
            if(sourceType == typeof(string))
            	{
            		result = true;
            		return true;
            	}
            result = false;
            return false;
        }

        /// <summary>
        /// For the same nine keys, converting to string yields an empty string rather than a text
        /// form of the nested object. Other destination types give a null result and a false
        /// return.
        /// </summary>
        [
        DynamicTypeDescriptor.DynamicMember(PropertyName = "image", ConverterRole = DynamicTypeDescriptor.ConverterMember.ConvertTo),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "font", ConverterRole = DynamicTypeDescriptor.ConverterMember.ConvertTo),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "svg", ConverterRole = DynamicTypeDescriptor.ConverterMember.ConvertTo),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "fo", ConverterRole = DynamicTypeDescriptor.ConverterMember.ConvertTo),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "pdf-output", ConverterRole = DynamicTypeDescriptor.ConverterMember.ConvertTo),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "alt-output", ConverterRole = DynamicTypeDescriptor.ConverterMember.ConvertTo),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "word", ConverterRole = DynamicTypeDescriptor.ConverterMember.ConvertTo),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "mathml", ConverterRole = DynamicTypeDescriptor.ConverterMember.ConvertTo),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "xhtml", ConverterRole = DynamicTypeDescriptor.ConverterMember.ConvertTo)
        ]
        private bool ConvertTo(PropertyDescriptor descriptor, ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType, out object result)
        {
            if(destinationType == typeof(string))
            	{
            		result = string.Empty;
            		return true;
            	}
            result = null;
            return false;
        }
        
        /// <summary>
        /// Registered for all ten keys, page included, and always answers with result false, so
        /// each property is reported as not read-only.
        /// </summary>
        [
        DynamicTypeDescriptor.DynamicMember(PropertyName = "page", Member = DynamicTypeDescriptor.PropertyMember.IsReadOnly),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "image", Member = DynamicTypeDescriptor.PropertyMember.IsReadOnly),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "font", Member = DynamicTypeDescriptor.PropertyMember.IsReadOnly),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "svg", Member = DynamicTypeDescriptor.PropertyMember.IsReadOnly),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "fo", Member = DynamicTypeDescriptor.PropertyMember.IsReadOnly),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "pdf-output", Member = DynamicTypeDescriptor.PropertyMember.IsReadOnly),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "alt-output", Member = DynamicTypeDescriptor.PropertyMember.IsReadOnly),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "word", Member = DynamicTypeDescriptor.PropertyMember.IsReadOnly),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "mathml", Member = DynamicTypeDescriptor.PropertyMember.IsReadOnly),
        DynamicTypeDescriptor.DynamicMember(PropertyName = "xhtml", Member = DynamicTypeDescriptor.PropertyMember.IsReadOnly)
        ]
        private bool IsReadOnly(PropertyDescriptor descriptor, out bool result)
        {
            // The true return goes with the supplied result, unlike the converter methods, which
            // return false for the cases they do not cover.
            result = false;
            return true;
        }
    }

}
