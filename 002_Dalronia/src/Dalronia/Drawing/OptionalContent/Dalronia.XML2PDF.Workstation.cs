namespace Dalronia.Drawing.OptionalContent
{
	internal interface IVisibilityFilter
	{
		bool Visible(VisibilityContext context);
	}

	[System.Flags]
	internal enum ContentUsage
	{
		None = 0,

		/// <summary>
		/// View, Print, Export, Zoom, User and Language each take their own bit, so several usages
		/// combine in one value; None (0) means no usage applies.
		/// </summary>
		View = 1 << 0,

		Print = 1 << 1,

		Export = 1 << 2,

		Zoom = 1 << 3,

		User = 1 << 4,

		Language = 1 << 5,
	}

	internal struct ContentUsageSet
	{
		/// <summary>Views flag</summary>
		public ContentUsage View;

		/// <summary>Print flag</summary>
		public ContentUsage Print;

		/// <summary>Export flag</summary>
		public ContentUsage Export;
	}

	[System.Flags]
	internal enum ViewMode
	{
		/// <summary>Opened in APEngine View Mode</summary>
		View = 1,

		/// <summary>Opened in APEngine Design Mode</summary>
		Design = 2,

		/// <summary>Opened in both View and Design mode</summary>
		All = ViewMode.View | ViewMode.Design,
	}

	internal enum UsageKind
	{
		/// <summary>APEngine will apply OC configuration while rendering in View Mode</summary>
		View,

		/// <summary>APEngine will apply OC configuration while rendering in Print Mode</summary>
		Print,

		/// <summary>APEngine will apply OC configuration while rendering in Export Mode</summary>
		Export,
	}

	internal enum NameKind
	{
		/// <summary>Independent</summary>
		/// <remarks>
		/// There are no controls on the visibility of this OCG other than the visibility state. If this OCG is marked visible by the user, it is visible. Another way to think of this is that no group affects this group's visibility.
		/// </remarks>
		Ind,

		/// <summary>Visibility policy is Any On</summary>
		/// <remarks>
		/// If any group of type Title is on (e.g. visible), this group is visible, otherwise it is not visible.
		/// </remarks>
		Ttl,

		/// <summary>Visibility policy is All On</summary>
		/// <remarks>
		/// This group can only be on if all groups of a type Org are on.
		/// </remarks>
		Org,
	}
}
namespace Dalronia.Drawing.Text
{
	internal interface ICharacterSupport
	{
		bool HasGlyph(int code);
	}
}
namespace Dalronia.Drawing.Codes
{
	internal enum AlphaMode
	{
		None,

		Opaque,

		Straight,

		Premultiplied,

		Mask,

		Inverted,

		Luminosity,

		Alpha,

		Shape,

		Knockout,
	}

	internal enum OpacityMode
	{
		/// <summary>
		/// Default, None, Normal and Inherit all share 0, so ToString and Enum.GetName may report
		/// any of those names for a zero value, and a switch can have only one case for 0.
		/// </summary>
		Default = 0,

		None = 0,

		Normal = 0,

		Inherit = 0,

		Level1 = 1,

		Level2 = 2,

		Level3 = 3,

		Level4 = 4,

		Level5 = 5,

		Level6 = 6,

		Level7 = 7,

		Level8 = 8,

		/// <summary>
		/// Isolated, Knockout, Soft and Luminosity sit above the low bits used by Level1 to Level8,
		/// so a level and these modes can share one value without overlapping bits; the enum
		/// carries no Flags attribute, though.
		/// </summary>
		Isolated = 256,

		Knockout = 512,

		Soft = 4096,

		Luminosity = 8192,
	}
}
namespace Dalronia.Drawing.Destinations
{
	using BoundsSpace = Dalronia.IBoxGeometry;
	internal interface DrawingFactory
	{
		PlacementSet Payload
		{
			get;
		}
	}

	[System.Flags]
	internal enum FontStyle2
	{
		Normal = 0,

		Italic = 1 << 0,

		Bold = 1 << 1,

		/// <summary>
		/// BoldItalic is 1 | 2 = 3; Normal is 0, so HasFlag(Normal) is always true and can't be
		/// used to test for plain text.
		/// </summary>
		BoldItalic = FontStyle2.Italic | FontStyle2.Bold,
	}

	internal interface IPlacedElement
	{
		/// <summary>Returns shape position and compex clipping/masking information.</summary>
		/// <remarks>
		/// Position is returned by value. 
		/// </remarks>
		BoundsSpace Position
		{
			get;
		}

		/// <summary>Returns interface to optional content visibility.</summary>
		/// <remarks>
		/// Can return <see langword="null"/>, if no optional content specified.
		/// </remarks>
		Dalronia.Drawing.OptionalContent.IVisibilityFilter OptionalContent
		{
			get;
		}

		/// <summary>Returns interface for shape owner.</summary>
		Dalronia.Publisher.Paging.IDestinationHolder Owner
		{
			get;
		}
	}
}
namespace Dalronia.Formatting
{
	internal enum FormatOption
	{
		Format,

		Flags,

		MaxWidth,
	}

	internal enum BorderMode
	{
		/// <summary>Doesn't apply anything.</summary>
		/// <example>
		/// String not centered, not stretched, records are packed in left topmost corner.
		/// </example>
		None,

		/// <summary>Centered block of lines.</summary>
		/// <remarks>
		/// No additional stretch applied.
		/// </remarks>
		/// <example>
		/// Block is centered, parts inside lines aren't stretched.
		/// </example>
		Center,

		/// <summary>Justifying block of lines.</summary>
		/// <remarks>
		/// Lines are adjusted by width independently.
		/// </remarks>
		/// <example>
		/// All lines are stretched from left margin to right, last lines are kept untouched.
		/// </example>
		JustifyLines,

		/// <summary>Justifying block of text.</summary>
		/// <remarks>
		/// The whole block is stretching. 
		/// </remarks>
		JustifyBlock,

		/// <summary>Makes each second line indented like <c>li</c> tag used in HTML.</summary>
		ListIndent,

		/// <summary>Makes each second line indented starting from the second character like <c>dt</c> tag, <c>dd</c> belongs to the line above.</summary>
		DefinitionIndent,
	}

	internal enum AlignMode
	{
		/// <summary>Doesn't stretch text.</summary>
		None,

		/// <summary>Narrows text, if text is too wide.</summary>
		/// <remarks>
		/// Narrows glyphs, if requested width is less than natural width of text.
		/// </remarks>
		Shrink,

		/// <summary>Either stretches or narrows text.</summary>
		Fit,
	}

	internal enum AlignmentMode
	{
		Space,

		Record,
	}

	[System.Flags]
	internal enum LayoutResult
	{
		/// <summary>Don't create optimized records.</summary>
		None = 0,

		Padding = 1 << 0,

		Sequential = 1 << 1,

		Packed = 1 << 2,

		Exceptions = 1 << 3,

		Simple = 1 << 4,

		Suffix = 1 << 5,

		/// <summary>
		/// Compact is 32 | 8 | 4 = 44.
		/// </summary>
		Compact = LayoutResult.Suffix | LayoutResult.Exceptions | LayoutResult.Packed,
	}
}
namespace Dalronia.Formatting.Contents
{
	internal enum Alignment2
	{
		/// <summary>Top-to-bottom, left-to-right (used in Latin alphabets and used in most of Non-Latin laguages).</summary>
		LeftToRight,

		/// <summary>Right to Left</summary>
		/// <remarks>
		/// Right-to-left writing mode.
		/// </remarks>
		RightToLeft,

		/// <summary>Vertical mode (XSL-FO compliant).</summary>
		/// <remarks>
		/// Top-to-bottom, left to right writing mode.
		/// </remarks>
		TopToBottom,

		/// <summary>Not specified.</summary>
		None,
	}

	internal enum CellVerticalAlign
	{
		Auto,

		Top,

		Middle,

		Bottom,
	}

	internal enum PageState
	{
		None,

		Empty,

		Filling,

		Explicit,

		Separate,
	}

	internal enum ContentMetrics
	{
		/// <summary>Shrink.</summary>
		Shrink,

		Stretch,

		/// <summary>Render glyph ans scaled using anisotropic rendering.</summary>
		/// <remarks>
		/// May distort appearance of glyphs in unpredictable manner.
		/// </remarks>
		Anisotropic,
	}

	internal enum TableLayoutMode
	{
		/// <summary>This is normal flow.</summary>
		Auto,

		Fixed,
	}
}
namespace Dalronia.Formatting.Descriptors
{
	internal interface FlaggedElement
	{
		string Name
		{
			get;
		}

		bool IsFlagged
		{
			get;
		}
	}
}
namespace Dalronia.Formatting.Layout
{
	internal enum ContentKind
	{
		Text,

		Image,

		Inline,

		Block2,

		Container,

		Group,

		LineBreak,

		Placeholder,

		Block,

		Page,

		Frame,

		Ancestor,

		Cell,

		Tab,

		Section,
	}

	internal enum TextAlignmentKind
	{
		/// <summary>No alignment.</summary>
		None,

		/// <summary>Bidirectional alignment.</summary>
		Bidirectional,

		/// <summary>Explicit alignment.</summary>
		Explicit,
	}

	internal enum LayoutProperty
	{
		Default,

		BlockStart,

		LineShift,

		LineAlignment,

		TextAlign,

		TextIndent,

		LineHeight,

		WordSpacing,

		LetterSpacing,

		FontSize,

		FontFamily,

		FontStyle,

		FontWeight,

		Color,

		Background,

		MarginTop,

		MarginBottom,

		MarginStart,

		MarginEnd,

		Padding,

		BorderLines,

		BorderColor,

		BorderWidth,

		TextRun,

		Hyphenation,

		Language,

		Width,

		Height,

		MinWidth,

		MinHeight,

		MaxWidth,

		MaxHeight,

		KeepTogether,

		KeepWithNext,

		KeepWithPrevious,

		BreakBefore,

		BreakAfter,

		Orphans,

		Widows,

		Overflow,

		Float,

		Position,

		Visibility,

		ZIndex,

		Clear,
	}
}
namespace Dalronia.IO
{
	/// <summary>Allows to transform URI to another URI.</summary>
	/// <param name="baseUri">Resource retrieved as <paramref name="resource" /></param>
	/// <param name="resource">Resource to transform.</param>
	/// <param name="result">New URI.</param>
	/// <returns>
	/// If transform applied, then <see langword="true" />; otherwise, <see langword="false" />.
	/// </returns>
	internal delegate bool RedirectHandler(string baseUri, Resource resource, out Resource result);
}
namespace Dalronia.PDF.n3390
{
	/// <summary>
	/// Backed by byte, so at most 256 members fit; the current values run from 0 to 15.
	/// </summary>
	internal enum CosFlags : byte
	{
		Restore,

		Save,

		Concat,

		LineWidth,

		LineCap,

		LineJoin,

		MiterLimit,

		Dash,

		Intent,

		Flatness,

		GraphicsState,

		Matrix,

		Clip,

		Setup,

		Fill,

		Stroke,
	}
}
namespace Dalronia.PDF.n3390.CosLevel
{
	internal enum CosType
	{
		Array,

		Boolean,

		Dictionary,

		Number,

		Stream,

		String,

		Name,

		Null,

		Reference,

		Operator,
	}
}
namespace Dalronia.Publisher
{
	internal enum OutputFormat
	{
		/// <summary>Acrobat Portable Document Format media-format.</summary>
		PDF,

		/// <summary>Source document instance (XML, XAML, etc.) will be outputted.</summary>
		Source,

		/// <summary>Text file.</summary>
		Text,

		/// <summary>Plain HTML.</summary>
		Html,

		/// <summary>SVG-as-image.</summary>
		Svg,

		Image,

		/// <summary>
		/// This format is used Xml2PDF 2007 application.
		/// </summary>
		[System.Obsolete("This element is obsolete. Only for compatibility with Xml2PDF 2007")]
		Xml2Pdf2007,

		/// <summary>Windows HTML Help source.</summary>
		HtmlHelp = 8,

		/// <summary>PHP Hypertext Preprocessor source.</summary>
		Php,

		/// <summary>Java Server Pages source.</summary>
		Jsp,

		/// <summary>Active Server Pages source.</summary>
		Asp,

		/// <summary>Fuji XEROX Document Handling format.</summary>
		DocuWorks,

		PostScript,
	}

	internal enum LegacyFormat
	{
		[System.Obsolete("XSLT sources are obsolete. Use APSource.ApplyXSLT methods instead.")]
		Xslt = 0,

		Pdf = 1,

		Html = 2,

		Text = 3,

		Xml = 4,

		Image = 6,

		/// <summary>
		/// Xaml is 5 and Image is 6 even though Image is declared first; persisted or exchanged
		/// numbers depend on these explicit values, not on the order of the lines.
		/// </summary>
		Xaml = 5,

		Gdi = 7,

		Compressed = 8,

		Bmp = 9,

		Png = 10,

		Svg = 11,

		MHT = 12,

		Unknown = 13,
	}

	internal interface ITextLookup
	{
		string LookupText(int id);
	}

	internal interface IResourceLocator
	{
		bool TryGetNames(string path, out string[] names);

		bool TryOpenStream(string name, out System.IO.Stream stream);
	}

	internal enum EngineState
	{
		/// <summary>Instance created but not initialized.</summary>
		Created = 0,

		/// <summary>Instance is loading.</summary>
		Loading = 1,

		/// <summary>Instance is ready for use.</summary>
		Ready = 2,

		/// <summary>Instance is destroying.</summary>
		Destroying = 3,

		/// <summary>Instance is still alive but shouldn't be used.</summary>
		Stale = 4,

		/// <summary>Instance completely shuted down and has to be released.</summary>
		Disposed = 5,
	}

	internal static class EngineMessages
	{
		public const string LoadingMessage = "APEngine loading";

		public const string UnloadingMessage = "APEngine unloading";
	}
}
namespace Dalronia.Publisher.Configuration
{
	internal enum ConfigPreset
	{
		/// <summary>No conformance.</summary>
		/// <remarks>
		/// PDF features that conforms any standard are possible.
		/// </remarks>
		Default,

		Custom,

		/// <summary>Conforms PDF/X:1-2001</summary>
		PDFX_1_2001,

		/// <summary>Conforms PDF/X:1A-2001</summary>
		PDFX_1A_2001,

		/// <summary>Conforms PDF/X:3-2002</summary>
		PDFX_3_2002,

		/// <summary>Conforms PDF/X:4:2010</summary>
		PDFX_4_2010,

		/// <summary>Conforms PDF/X:4</summary>
		PDFX_4,

		/// <summary>Conforms PDF/A-1a</summary>
		PDFA_1A,

		/// <summary>Conforms PDF/A-1b</summary>
		PDFA_1B,
	}

	internal enum ConfigScope
	{
		/// <summary>Uses alpha chanel of image</summary>
		None,

		/// <summary>Creates an instance of image that fully transparent</summary>
		Transparent,

		/// <summary>Creates an instance of image that fully opaque</summary>
		Opaque,

		/// <summary>Creates an instance of image that inherits opacity from surrounding background</summary>
		Inherit,
	}
}
namespace Dalronia.Publisher.Controls.Attachments
{
	internal enum PageMode
	{
		/// <summary>Neither document outline nor thumbnail images visible -- this is default</summary>
		None,

		/// <summary>Document outline visible.</summary>
		Outlines,

		/// <summary>Thumbnail images visible.</summary>
		Thumbnails,
	}

	internal delegate void PageEventHandler(object sender, Dalronia.Drawing.Navigation.GoToAction action);

	internal delegate void PageChangedHandler(object sender, NavigationState state);

	internal delegate void PageIndexHandler(object sender, int pageIndex);
}
namespace Dalronia.Publisher.Rendering
{
	internal interface IRenderer
	{
		void RenderToStream(System.IO.Stream stream, Log log, double scale);

		void ApplySource(PublishedPage page);

		void Reset();

		void Save(System.IO.Stream stream, Log log, double value);

		bool IsBusy
		{
			get;
		}
	}

	internal interface IRenderContext
	{
		/// <summary>
		/// The returned index identifies the item; pass it back to either EndItem or SkipItem to
		/// close it.
		/// </summary>
		int BeginItem(BoundingBox bounds, Dalronia.Publisher.Paging.IDestinationHolder holder);

		void EndItem(int index, Dalronia.Publisher.Paging.IDestinationHolder holder);

		void SkipItem(int index);

		bool IsActive
		{
			get;
		}

		StateTrackingCanvas Dest
		{
			get;
		}

		Document2 Target
		{
			get;
		}

		Log Log
		{
			get;
		}

		Dalronia.Publisher.Paging.PageSet Parent
		{
			get;
			set;
		}
	}

	internal enum RenderItemKind
	{
		Page,

		Layer,

		Group,

		Image,

		Clip,

		Path,

		Text,

		Form,

		Mask,

		XObjectName,

		BBox,

		FormMatrix,

		PathData,

		Shading,

		Transform,

		Measurement,

		ClipPath,

		FillColor,

		StrokeColor,

		ClipEnd,

		LineJoin,

		DashLength,

		LineCap,

		MiterLimit,

		LineWidth,

		DashArray,

		DashOffset,

		DashPhase,
	}
}
namespace Dalronia.Publisher.Rendering.Graphics
{
	internal interface IGraphicsGroup : System.IDisposable
	{
		GraphicsKind Kind
		{
			get;
		}
	}

	internal enum GraphicsKind
	{
		/// <summary>Group element anchor.</summary>
		Group,

		Text,

		Path,

		Bitmap,

		Shading,

		Form,
	}
}
namespace Dalronia.Text
{
	[System.Flags]
	internal enum TextOptions
	{
		None = 0,

		Kerning = 1,

		Ligatures = 2,

		/// <summary>Use small caps.</summary>
		SmallCaps = 4,

		Hyphenation = 8,

		Justification = 16,

		Spacing = 32,

		/// <summary>
		/// Layout combines 8 | 16 | 32 | 64, so its value is 120; SoftHyphens is declared after
		/// this line but the compiler resolves it regardless of order.
		/// </summary>
		Layout = TextOptions.Hyphenation | TextOptions.Justification | TextOptions.Spacing | TextOptions.SoftHyphens,

		Bidi = 128,

		/// <summary>
		/// SoftHyphens is 64 and Bidi is 128, so the values are not in declaration order; test
		/// these by value, never by position.
		/// </summary>
		SoftHyphens = 64,

		Shaping = 512,

		Superscript = 1 << 10,

		Subscript = 1 << 11,

		Underline = 1 << 12,

		Strikeout = 1 << 13,
	}

	/// <summary>
	/// The values are set explicitly and are not in numeric order; code relies on the numbers, so
	/// never renumber or reorder them by value.
	/// </summary>
	internal enum CharacterCode
	{
		Code160 = 160,

		Code124 = 124,

		Code230 = 230,

		Code134 = 134,

		Code360 = 360,

		Code365 = 365,

		Code325 = 325,

		Code550 = 550,

		Code285 = 285,

		Code300 = 300,

		Code570 = 570,

		Code367 = 367,

		Code372 = 372,

		Code349 = 349,

		Code440 = 440,

		Code201 = 201,

		Code358 = 358,

		Code445 = 445,

		Code291 = 291,

		Code204 = 204,

		Code403 = 403,

		Code220 = 220,

		Code221 = 221,

		Code315 = 315,

		Code250 = 250,

		Code70 = 70,

		Code60 = 60,

		Code50 = 50,

		Code430 = 430,

		Code241 = 241,

		Code240 = 240,

		Code225 = 225,

		Code206 = 206,

		Code200 = 200,

		Code320 = 320,

		Code310 = 310,

		Code286 = 286,

		Code500 = 500,

		Code371 = 371,

		Code501 = 501,

		Code502 = 502,

		Code125 = 125,

		Code410 = 410,

		Code450 = 450,

		Code412 = 412,

		Code176 = 176,

		Code610 = 610,

		Code210 = 210,

		Code361 = 361,

		Code413 = 413,

		Code357 = 357,

		Code411 = 411,

		Code305 = 305,

		Code355 = 355,

		Code345 = 345,

		Code287 = 287,

		Code317 = 317,

		Code351 = 351,

		Code356 = 356,

		Code217 = 217,

		Code216 = 216,

		Code215 = 215,

		Code335 = 335,

		Code336 = 336,

		Code400 = 400,

		Code401 = 401,

		Code202 = 202,

		Code116 = 116,

		Code140 = 140,

		Code139 = 139,

		Code90 = 90,

		Code100 = 100,

		Code347 = 347,

		Code145 = 145,

		Code218 = 218,

		Code337 = 337,

		Code350 = 350,

		Code165 = 165,

		Code212 = 212,

		Code261 = 261,

		Code175 = 175,

		Code327 = 327,

		Code260 = 260,

		Code227 = 227,

		Code331 = 331,

		Code131 = 131,

		Code132 = 132,

		Code133 = 133,

		Code115 = 115,

		Code282 = 282,

		Code130 = 130,

		Code908 = 908,

		Code363 = 363,

		Code620 = 620,

		Code211 = 211,

		Code123 = 123,

		Code292 = 292,

		Code344 = 344,

		Code95 = 95,

		Code281 = 281,

		Code348 = 348,

		Code362 = 362,

		Code316 = 316,

		Code135 = 135,

		Code138 = 138,

		Code137 = 137,

		Code136 = 136,

		Code373 = 373,

		Code353 = 353,

		Code354 = 354,

		Code346 = 346,

		Code359 = 359,

		Code340 = 340,

		Code290 = 290,

		Code120 = 120,

		Code370 = 370,

		Code170 = 170,

		Code352 = 352,

		Code330 = 330,

		Code40 = 40,

		Code470 = 470,

		Code280 = 280,

		Code30 = 30,

		Code20 = 20,

		Code460 = 460,

		Code995 = 995,

		Code996 = 996,

		Code997 = 997,

		Code998 = 998,

		Code999 = 999,
	}

	[System.Flags]
	internal enum TextFlags
	{
		Plain = 1,

		Fill = 2,

		Stroke = 4,

		Clip = 8,

		Outline = 16,

		/// <summary>
		/// Rendered is 2 | 4 | 8 | 16 = 30, so it covers every flag except Plain.
		/// </summary>
		Rendered = TextFlags.Stroke | TextFlags.Clip | TextFlags.Fill | TextFlags.Outline,
	}

	/// <summary>
	/// Stored as a byte, so values must stay in the range 0 to 255.
	/// </summary>
	internal enum TextAlignment2 : byte
	{
		None,

		Start2,

		Justify,

		Center2,

		End2,

		Distribute,
	}

	internal enum TextDirection : byte
	{
		Start,

		Justify,

		LineBreak,

		Auto,
	}

	internal enum TextDecoration : byte
	{
		/// <summary>
		/// Only None is explicit; the later members count on from 0 as 1, 2 and 3.
		/// </summary>
		None = 0,

		Underline,

		Overline,

		Strikeout,
	}
}
