using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using Dalronia.Core;
using Dalronia.Drawing;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Faces;

namespace Dalronia.SVG
{
	/// <summary>
	/// Document format that reads SVG images
	/// </summary>
	internal class SvgFormat : IDocumentFormat
	{

		/// <summary>
		/// Only this one extension is recognised; the match in CanRead ignores case, so ".SVG" also
		/// counts.
		/// </summary>
		private string[] extensions = new string[]{".svg"};
		private System.Collections.Hashtable mimeTypes;
		
		public SvgFormat()
		{
			// Keys are media types. Only the keys are used; the true value is never read.
			mimeTypes = new System.Collections.Hashtable();	
			mimeTypes["image/svg+xml"] = true;
			mimeTypes["xml/svg"] = true;
		
		}
		
		
		#region IDocumentFormat Members

		/// <summary>
		/// Name of the format
		/// </summary>
		public string Name
		{
			get{return "SVG";}
		}

		/// <summary>
		/// Define extentions of image files
		/// </summary>
		/// <value>Output extentions of image files</value>
		public string[] Extensions
		{
			get{return extensions;}
		}

		/// <summary>
		/// Applies configuration
		/// </summary>
		public void Configure(ConfigNode config, bool isDefault, string section)
		{
		}
		/// <summary>
		/// Define, this image data type can use this Reader
		/// </summary>
		/// <param name="source">data/image/file</param>
		/// <param name="kind">data type (Cached, Xml, File, Stream &amp; other)</param>
		/// <param name="progress">evaluated context</param>
		/// <returns>true, if can use or false if can not use</returns>
		public bool CanRead(Source source, SourceKind kind, ProgressTracker progress)
		{
			bool result = false;
			string mimeType;
			// Each kind of source is checked its own way. Unknown sources go by media type, then
			// by file extension; Xml sources and any other kind go by their root element.
			switch(kind)
			{
				case SourceKind.Unknown:
					mimeType = source.MimeType;
					if(mimeType != null)
					{
						// An exact key match is tried first. A prefix match follows, so a media
						// type with parameters, such as "image/svg+xml; charset=utf-8", is still
						// accepted.
						if(mimeTypes.ContainsKey(mimeType))
						{
							return true;
						}
						else
						{
							// The prefix test is case-sensitive. "Image/SVG+XML" matches neither
							// this test nor the exact lookup.
							foreach(string srt in mimeTypes.Keys)
							{
								if(mimeType.StartsWith(srt))
								{
									return true;
								}
							}
						}
					}
					// Only file sources have a name to check. Any other source whose media type
					// did not match falls through to false.
					if(source is Source.FileSource)
					{
						// FileInfo.Extension includes the leading dot ("drawing.svg" gives
						// ".svg"), which is the form stored in extensions. A name with no dot
						// gives an empty extension and never matches.
						string extension = new System.IO.FileInfo(((Source.FileSource)source).FileName).Extension;
						foreach(string str in extensions)
						{
							if(str.ToLower().Equals(extension.ToLower()))
							{
								return true;
							}
						}
					}
					break;
				
				// The document is loaded in full just to inspect its root. Any exception during
				// loading counts as "not SVG" rather than failing the whole lookup.
				case SourceKind.Xml:
					try{
						source.ReadRootElement(new Dalronia.Xml.SvgXmlResolver(), new System.Security.Policy.Evidence(), progress);
						// One of three tests is enough: local root name "svg", the SVG namespace,
						// or the prefix "svg". So a root such as <svg:drawing> is accepted because
						// of its prefix alone.
						if("svg".Equals(source.RootLocalName) || "http://www.w3.org/2000/svg".Equals(source.NamespaceURI) || "svg".Equals(source.RootPrefix))
						{
							result = true;
						}
					}catch {result = false;}
					break;

				// Sources of any other kind are loaded as XML and checked by their root element,
				// as Xml sources are.
				default:
					goto case SourceKind.Xml;
			}
			return result;
		}

		public bool SupportsStreaming
		{
			get
			{
				return true;
			}
		}
		/// <summary>
		/// Loads the SVG image and passes each of its pages to the page output
		/// </summary>
		/// <param name="source">imported image</param>
		/// <param name="context">document context</param>
		/// <param name="progress">evaluated context</param>
		/// <param name="config">configuration</param>
		/// <param name="output">page output</param>
		/// <returns>loaded image</returns>
		public IDocumentNode Load2(Source source, DocumentContext context, ProgressTracker progress, ConfigNode config, PageOutput output)
		{
			// The whole drawing is parsed here, before any page is begun. A parse failure is not
			// caught, so it reaches the caller.
			SvgImage result = new SvgImage(context, source);
			foreach(Dalronia.Drawing.Document.Image.Page page in result.Items)
			{
				// Every BeginPage is matched by an EndPage with its own state object, even when
				// there is no current document and nothing is drawn.
				object pageState = output.BeginPage(page.Bounds);
				// When there is no current document, the page is opened and closed but gets no
				// content.
				if(output.CurrentDocument != null)
				{
					// Layout is set to the page before rendering, so the output refers to the page
					// that is being drawn.
					output.Layout = page;
					output.CurrentDocument.Parent.AddPosition(page.Renderer, page.Bounds, output.CurrentDocument.Level);
				}
				
				output.EndPage(pageState);
			}
			return result;
		}

		public bool SupportsPreview
		{
			get{return true;}
		}

		/// <summary>
		/// Create image object
		/// </summary>
		/// <param name="source">image source</param>
		/// <param name="context">document context</param>
		/// <returns>image, or null if it can not be read</returns>
		public Dalronia.Drawing.Document.Image CreateThumbnail(Source source, DocumentContext context)
		{
			// Any failure while building the image becomes null; callers have to handle a missing
			// thumbnail.
			try
			{
				SvgImage result = new SvgImage(context, source);
				return result;
			}
			catch{}
			return null;
		}

		public System.Collections.IDictionary Metadata
		{
			get
			{
				return null;
			}
		}
		
		#endregion
	}
}

namespace Dalronia.SVG
{	
	using System;
	using System.Xml;
	using System.IO;

	using Dalronia.Xml;

	/// <summary>
	/// SVG element mapping with style, conditional and presentation attributes.
	/// </summary>
	internal class SvgGraphicsElement: SvgElementBase{

		//constants
		#region CHILD ELEMENT ID
		 ///<summary>
		 ///ANIMATE
		 ///</summary>
		public const int ElementCodeOne        = 1;

		 ///<summary>
		 ///DESC
		 ///</summary>
		public const int ElementCodeTwo        = 2;

		 ///<summary>
		 ///G
		 ///</summary>
		public const int ElementCodeThree           = 3;

		 ///<summary>
		 ///METADATA
		 ///</summary>
		public const int ElementCodeFour       = 4;

		 ///<summary>
		 ///SET
		 ///</summary>
		public const int ElementCodeFive           = 5;

		 ///<summary>
		 ///TITLE
		 ///</summary>
		public const int ElementCodeSix          = 6;

		 ///<summary>
		 ///SWITCH
		 ///</summary>
		public const int ElementCodeSeven         = 7;

		#endregion //CHILD ELEMENT ID

		// Ref to ChildHandler
		protected SvgElement Context;

		// Child control
		protected int CurrentDepth;

		//Initialized attributes
		protected Boolean initialized;

		// Attributes
		#region ATTRIBUTES FIELDS

				/// <summary>
				/// svg.Transform attribute "transform" mapping.
				/// Transformation matrix as list points
				/// </summary>
				private GradientTransform transform;

				/// <summary>
				/// svg.Core attribute "viewport" mapping.
				/// Coordinates of visible area: x0 y0 x1 y1
				/// </summary>
				private CoreAttributes core;

				/// <summary>
				/// svg.Conditional optional attributes.
				/// requiredFeatures, requiredExtensions, systemLanguage 
				/// </summary>
				private ConditionalAttributes conditional;

				/// <summary>
				/// svg.Style optional attributes.
				/// style, class
				/// </summary>
				private StyleContainer style;

				/// <summary>
				/// svg.Paint optional attributes.
				/// fill, fill-rule, stroke, illOpacity, fill opacity, fill-rule, stroke, illOpacity, fill opacity
				/// </summary>
				private EmptyGroupHolder paint;

				/// <summary>
				/// svg.Color optional attributes.
				/// color - Color as string (i.e. #rrggbb or rgb(r, g, b, )
				/// </summary>
				private FillAndStrokeStyle color;

				/// <summary>
				/// svg.Graphics optional attributes.
				/// display, visibility
				/// </summary>
				private LengthTriple graphics;

				/// <summary>
				/// svg.Opacity attribute "opacity" mapping.
				/// Opacity of object (number)
				/// </summary>
				private RenderingSet opacity;

				/// <summary>
				/// svg.ClipPath attribute "clip-path" mapping.
				/// ClipPath reference.
				/// </summary>
				private PairedAttributeHolder clipPath;

				/// <summary>
				/// svg.Mask attribute "mask" mapping.
				/// Mask reference.
				/// </summary>
				private ElementListHolder mask;

				/// <summary>
				/// svg.Filter attribute "filter" mapping.
				/// Filter reference. @since SVG 1.1
				/// </summary>
				private EmptyContextOne filter;

				/// <summary>
				/// svg.Document attribute "contentScriptType" mapping.
				/// Default type of scripts
				/// </summary>
				private PresentationAttributes scriptType;

				/// <summary>
				/// svg.Document attribute "contentStyleType" mapping.
				/// Default type of stylesheet. (i.e. "text/css" )
				/// </summary>
				private EmptyContextTwo styleType;

				/// <summary>
				/// externalResourcesRequired attribute
				/// </summary>
				private Dalronia.Xml.BooleanAttribute externalResourcesRequired;

		#endregion //ATTRIBUTES FIELDS

		#region ATTRIBUTES PROPERTIES

				/// <summary>
				/// svg.Transform attribute "transform" mapping.
				/// Transformation matrix as list points
				/// </summary>
				public GradientTransform Transform
				{
					get{return transform;}
				}
				
				/// <summary>
				/// svg.Core attribute "viewport" mapping.
				/// Coordinates of visible area: x0 y0 x1 y1
				/// </summary>
				public CoreAttributes Fill
				{
					get{return core;}
				}

				/// <summary>
				/// svg.Conditional optional attributes.
				/// requiredFeatures, requiredExtensions, systemLanguage 
				/// </summary>
				public ConditionalAttributes Conditional
				{
					get{return conditional;}
				}

				/// <summary>
				/// svg.Style optional attributes.
				/// style, class
				/// </summary>
				public StyleContainer Style
				{
					get{return style;}
				}

				/// <summary>
				/// svg.Paint optional attributes.
				/// fill, fill-rule, stroke, illOpacity, fill opacity, fill-rule, stroke, illOpacity, fill opacity
				/// </summary>
				public EmptyGroupHolder Paint
				{
					get{return paint;}
				}

				/// <summary>
				/// svg.Color optional attributes.
				/// color - Color as string (i.e. #rrggbb or rgb(r, g, b, )
				/// </summary>
				public FillAndStrokeStyle Color
				{
					get{return color;}
				}

				/// <summary>
				/// svg.Graphics optional attributes.
				/// display, visibility
				/// </summary>
				public LengthTriple Opacity
				{
					get{return graphics;}
				}

				/// <summary>
				/// svg.Opacity attribute "opacity" mapping.
				/// Opacity of object (number)
				/// </summary>
				public RenderingSet Stroke
				{
					get{return opacity;}
				}

				/// <summary>
				/// svg.ClipPath attribute "clip-path" mapping.
				/// ClipPath reference.
				/// </summary>
				public PairedAttributeHolder Clip
				{
					get{return clipPath;}
				}

				/// <summary>
				/// svg.Mask attribute "mask" mapping.
				/// Mask reference.
				/// </summary>
				public ElementListHolder Mask
				{
					get{return mask;}
				}

				/// <summary>
				/// svg.Filter attribute "filter" mapping.
				/// Filter reference. @since SVG 1.1
				/// </summary>
				public EmptyContextOne Filter
				{
					get{return filter;}
				}

				/// <summary>
				/// svg.Document attribute "contentScriptType" mapping.
				/// Default type of scripts
				/// </summary>
				public PresentationAttributes Marker
				{
					get{return scriptType;}
				}

				/// <summary>
				/// svg.Document attribute "contentStyleType" mapping.
				/// Default type of stylesheet. (i.e. "text/css" )
				/// </summary>
				public EmptyContextTwo Cursor
				{
					get{return styleType;}
				}

				/// <summary>
				/// externalResourcesRequired attribute
				/// </summary>
				public Dalronia.Xml.BooleanAttribute ExternalResourcesRequired
				{
					get{return externalResourcesRequired;}
				}

		#endregion //ATTRIBUTES PROPERTIES
		
		
		//CONSTRUCTORS

		public SvgGraphicsElement(SvgElement owner) : base(owner) {}

		public SvgGraphicsElement(SvgElement owner, XmlReader reader): base(owner, reader) {}

		public SvgGraphicsElement(SvgElement owner, XmlReader reader, string name): base(owner, reader, name) {}

		/// <summary>
		/// Returns whether the attributes were initialized
		/// </summary>
		/// <value> bool value </value>
		public Boolean IsInitialized
		{
			get{return initialized;} 
		}	

		// Properties
		///<summary>
		///Returns child control value
		///</summary>
		public int Depth
		{
			get {return CurrentDepth;}
		}

		/// <summary>
		/// Initializes Attributes
		/// </summary>
		protected override void Initialize()
		{
			// Fixed type code for this element kind; other element classes set codes of their own.
			ElementTypeCode = 14;

			// Every attribute holder is created here, before ReadAttributes fills it, so the Read
			// calls below never receive null. The transform field is not created here; it is set
			// only when the element has attributes.
			core = new CoreAttributes();
			conditional = new ConditionalAttributes();
			style = new StyleContainer();
			paint = new EmptyGroupHolder();
			color = new FillAndStrokeStyle();
			graphics = new LengthTriple();
			opacity = new RenderingSet();
			clipPath = new PairedAttributeHolder();
			mask = new ElementListHolder();
			filter = new EmptyContextOne();
			scriptType = new PresentationAttributes();
			styleType = new EmptyContextTwo();
			// Set last, so IsInitialized is true only after every holder exists.
			initialized = true;

		}

		// <summary>
		//Initializes  reading of attributes
		//</summary>
		protected override void ReadAttributes(XmlReader reader)
		{
			// With no attributes at all, the holders keep their initial state and transform stays
			// null.
			if(reader.HasAttributes)
			{
				Document.renderer.LoadStyleOverrides(style);
				Document.renderer.ReadCoreAttributes(core);
				Document.renderer.ReadConditionalAttributes(conditional);
				Document.renderer.ReadVoidAttributes(paint);
				Document.renderer.ReadPaintAttributes(color);
				Document.renderer.ReadOpacityAttributes(graphics);
				Document.renderer.ReadRenderingAttributes(opacity);
				Document.renderer.ReadClipAttributes(clipPath);
				Document.renderer.ReadMaskAttribute(mask);
				Document.renderer.ReadUnusedAttributes(filter);
				Document.renderer.ReadFocusEvents(scriptType);
				Document.renderer.ReadNoOpAttributes(styleType);
				// GetAttribute returns null when there is no "transform" attribute, so
				// GradientTransform is also given null in that case.
				transform = new GradientTransform(Document, reader.GetAttribute("transform"));
				// Moves the reader back from any attribute to the element, so later child reading
				// starts from the element node.
				reader.MoveToElement();
			} 

		}

		/// <summary>
		/// Skips child content up to the matching end element
		/// </summary>
		#region Ignore Child
		protected void SkipUntilEnd(XmlReader reader, string elementName)
		{
			// An empty element such as <g/> has no end tag; reading ahead in that case would
			// consume its siblings.
			if (!reader.IsEmptyElement)
			{
				// Stops at the end tag with this local name that closes the element, counting
				// nested elements with the same name. Stops at end of input too.
				int depth = 0;
				while( reader.Read() 
					&& 
					!(reader.NodeType == XmlNodeType.EndElement
					&&
					reader.LocalName.Equals(elementName)
					&&
					depth-- == 0)
					)
				{
					string name = reader.LocalName;
					if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement && name.Equals(elementName))
					{
						depth++;
					}
				}
			}
		}
		#endregion //Ignore Child

		/// <summary>
		/// ToString() - method for analyze purpose
		/// </summary>
		public override string ToString()
		{
			return "";
		}
	}
}
