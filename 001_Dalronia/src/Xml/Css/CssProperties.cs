/*
 * Builds one shared table of CSS property names. Initialize registers each property string with a
 * NameTable under a fixed integer id, wraps the result in a QualifiedName with no namespace, and
 * stores that object both in a public static field and in a Hashtable keyed by the same id. Until
 * Initialize first runs, every field and Properties are null, so it must be called before any of
 * them is read. The work happens once per process; later calls return at once.
 */
namespace Dalronia.XML.Css
{
	using System.Collections;
	using Dalronia.Collections;
	using Dalronia.XML;

	/// <summary>
	/// Sealed with a private constructor, so it is used only through its static members and is
	/// never instantiated.
	/// </summary>
	internal sealed class CssProperties
	{
		/// <summary>
		/// The fields are public, static and writable. Each holds null until Initialize assigns it;
		/// after that it refers to the same QualifiedName object that Properties holds under the
		/// property's id, so a reference comparison between the two succeeds.
		/// </summary>
		public static QualifiedName Azimuth = null;
		/// <summary>
		/// Background and the five fields after it form the background group: the shorthand
		/// background and its longhand parts, each kept as a separate entry with nothing here
		/// linking them.
		/// </summary>
		public static QualifiedName Background	= null;
		public static QualifiedName BackgroundAttachment	= null;
		public static QualifiedName BackgroundColor	= null;
		public static QualifiedName BackgroundImage	= null;
		public static QualifiedName BackgroundPosition	= null;
		public static QualifiedName BackgroundRepeat	= null;
		/// <summary>
		/// Border-related fields run from here through BorderWidth: the border shorthand, the
		/// per-side shorthands and their color, style and width parts, plus border-collapse and
		/// border-spacing.
		/// </summary>
		public static QualifiedName Border	= null;
		public static QualifiedName BorderBottom	= null;
		public static QualifiedName BorderBottomColor	= null;
		public static QualifiedName BorderBottomStyle	= null;
		public static QualifiedName BorderBottomWidth	= null;
		public static QualifiedName BorderCollapse	= null;
		public static QualifiedName BorderColor	= null;
		public static QualifiedName BorderLeft	= null;
		public static QualifiedName BorderLeftColor	= null;
		public static QualifiedName BorderLeftStyle	= null;
		public static QualifiedName BorderLeftWidth	= null;
		public static QualifiedName BorderRight	= null;
		public static QualifiedName BorderRightColor	= null;
		public static QualifiedName BorderRightStyle	= null;
		public static QualifiedName BorderRightWidth	= null;
		public static QualifiedName BorderSpacing	= null;
		public static QualifiedName BorderStyle	= null;
		public static QualifiedName BorderTop	= null;
		public static QualifiedName BorderTopColor	= null;
		public static QualifiedName BorderTopStyle	= null;
		public static QualifiedName BorderTopWidth	= null;
		public static QualifiedName BorderWidth	= null;
		public static QualifiedName Bottom	= null;
		public static QualifiedName CaptionSide	= null;
		public static QualifiedName Clear	= null;
		public static QualifiedName Clip	= null;
		public static QualifiedName Color	= null;
		public static QualifiedName Content	= null;
		public static QualifiedName CounterIncrement	= null;
		public static QualifiedName CounterReset	= null;
		/// <summary>
		/// Cue, CueAfter and CueBefore name speech-related properties, as do Azimuth, Elevation and
		/// the pause, pitch, speak and voice fields; they are stored exactly like the visual ones.
		/// </summary>
		public static QualifiedName Cue	= null;
		public static QualifiedName CueAfter	= null;
		public static QualifiedName CueBefore	= null;
		public static QualifiedName Cursor	= null;
		public static QualifiedName Direction	= null;
		public static QualifiedName Display	= null;
		public static QualifiedName Elevation	= null;
		public static QualifiedName EmptyCells	= null;
		public static QualifiedName Float		= null;
		/// <summary>
		/// Font and its five longhand fields follow the same pattern as the list-style, margin,
		/// outline and padding groups: one shorthand entry plus separate entries for its parts.
		/// </summary>
		public static QualifiedName Font	= null;
		public static QualifiedName FontFamily	= null;
		public static QualifiedName FontSize	= null;
		public static QualifiedName FontStyle	= null;
		public static QualifiedName FontVariant	= null;
		public static QualifiedName FontWeight	= null;
		public static QualifiedName Height	= null;
		/// <summary>
		/// LayoutFlow and MsoLayoutFlowAlt are not standard CSS property names; they are registered
		/// and looked up like every other entry.
		/// </summary>
		public static QualifiedName LayoutFlow	= null;
		public static QualifiedName Left	= null;
		public static QualifiedName LetterSpacing	= null;
		public static QualifiedName LineHeight	= null;
		public static QualifiedName ListStyle	= null;
		public static QualifiedName ListStyleImage	= null;
		public static QualifiedName ListStylePosition	= null;
		public static QualifiedName ListStyleType	= null;
		public static QualifiedName Margin	= null;
		public static QualifiedName MarginBottom	= null;
		public static QualifiedName MarginLeft	= null;
		public static QualifiedName MarginRight	= null;
		public static QualifiedName MarginTop	= null;
		/// <summary>
		/// Min and max sizes, like the box offsets top, right, bottom and left, are independent
		/// entries, each with its own id.
		/// </summary>
		public static QualifiedName MaxHeight	= null;
		public static QualifiedName MaxWidth	= null;
		public static QualifiedName MinHeight	= null;
		public static QualifiedName MinWidth	= null;
		public static QualifiedName MsoLayoutFlowAlt	= null;
		public static QualifiedName Orphans	= null;
		public static QualifiedName Outline	= null;
		public static QualifiedName OutlineColor	= null;
		public static QualifiedName OutlineStyle	= null;
		public static QualifiedName OutlineWidth	= null;
		public static QualifiedName Overflow	= null;
		public static QualifiedName Padding	= null;
		public static QualifiedName PaddingBottom	= null;
		public static QualifiedName PaddingLeft	= null;
		public static QualifiedName PaddingRight	= null;
		public static QualifiedName PaddingTop	= null;
		public static QualifiedName PageBreakAfter	= null;
		public static QualifiedName PageBreakBefore	= null;
		public static QualifiedName PageBreakInside	= null;
		public static QualifiedName Pause	= null;
		public static QualifiedName PauseAfter	= null;
		public static QualifiedName PauseBefore	= null;
		public static QualifiedName Pitch	= null;
		public static QualifiedName PitchRange	= null;
		public static QualifiedName PlayDuring	= null;
		public static QualifiedName position	= null;
		public static QualifiedName Quotes	= null;
		public static QualifiedName Richness	= null;
		public static QualifiedName Right	= null;
		public static QualifiedName Rotation	= null;
		public static QualifiedName Speak	= null;
		public static QualifiedName SpeakHeader	= null;
		public static QualifiedName SpeakNumeral	= null;
		public static QualifiedName SpeakPunctuation	= null;
		public static QualifiedName SpeechRate	= null;
		public static QualifiedName Stress	= null;
		public static QualifiedName TableLayout		= null;
		public static QualifiedName TextAlign	= null;
		public static QualifiedName TextDecoration	= null;
		public static QualifiedName TextIndent	= null;
		public static QualifiedName TextTransform	= null;
		public static QualifiedName Top	= null;
		public static QualifiedName UnicodeBidi	= null;
		public static QualifiedName VerticalAlign	= null;
		public static QualifiedName Visibility	= null;
		public static QualifiedName VoiceFamily	= null;
		public static QualifiedName Volume	= null;
		public static QualifiedName WhiteSpace	= null;
		public static QualifiedName Widows	= null;
		public static QualifiedName Width	= null;
		public static QualifiedName WordSpacing	= null;
		public static QualifiedName ZIndex	= null;

		/// <summary>
		/// Maps each integer id to its QualifiedName; it stays null until the first Initialize call
		/// creates and fills it inside the lock.
		/// </summary>
		private static Hashtable properties = null;

		private CssProperties() {}

		/// <summary>
		/// Returns the live table, not a copy, so a caller that adds or removes entries changes
		/// what every other caller sees; before Initialize it returns null.
		/// </summary>
		public static Hashtable Properties
		{
			get{return properties;}
		}
		/// <summary>
		/// Lock object that serializes Initialize, so concurrent first calls cannot both build the
		/// table.
		/// </summary>
		static object syncRoot = new object();

		/// <summary>
		/// Registers every property name in names and builds the id table. The check runs under the
		/// lock, so when two threads call at once, one builds the table and the other then finds it
		/// non-null and leaves. Only the first call's NameTable receives the names; a later call
		/// with a different table returns without adding anything to it.
		/// </summary>
		public static void Initialize(Collections.NameTable names)
		{
			// Locking on a private static object keeps outside code from taking the same lock.
			lock(syncRoot)
			{
				// A non-null table means an earlier call already ran, whether or not it finished
				// without error; the method then does nothing.
				if(properties == null)
				{
					// The capacity passed here is only an initial size; Hashtable grows as entries
					// are added.
					properties = new Hashtable(117);
					// Each line does three things with one id. names.Add registers the property
					// string under it, and the returned value becomes the QualifiedName's name
					// with a null namespace. The object is then assigned to the field and stored
					// under that id. For example, the call for 44 registers "azimuth" with id 44,
					// and afterwards Properties[44] and Azimuth are the same object.
					properties.Add(44, Azimuth = new QualifiedName(names.Add("azimuth",44), null));
					properties.Add(46, Background = new QualifiedName(names.Add("background",46), null));
					properties.Add(47, BackgroundAttachment = new QualifiedName(names.Add("background-attachment",47), null));
					properties.Add(48, BackgroundColor = new QualifiedName(names.Add("background-color",48), null));
					properties.Add(49, BackgroundImage = new QualifiedName(names.Add("background-image",49), null));
					properties.Add(50, BackgroundPosition = new QualifiedName(names.Add("background-position",50), null));
					properties.Add(51, BackgroundRepeat = new QualifiedName(names.Add("background-repeat",51), null));
					// Hashtable.Add throws ArgumentException on a key already present, so a new
					// property needs an id that no other line here uses. Because properties is
					// assigned before the first Add, a throw would leave a partly filled table
					// that later Initialize calls would not rebuild.
					properties.Add(67, Border	= new QualifiedName(names.Add("border",67), null));
					properties.Add(68, BorderBottom = new QualifiedName(names.Add("border-bottom",68), null));
					properties.Add(69, BorderBottomColor = new QualifiedName(names.Add("border-bottom-color",69), null));
					properties.Add(70, BorderBottomStyle = new QualifiedName(names.Add("border-bottom-style",70), null));
					properties.Add(71, BorderBottomWidth = new QualifiedName(names.Add("border-bottom-width",71), null));
					properties.Add(72, BorderCollapse = new QualifiedName(names.Add("border-collapse",72), null));
					properties.Add(73, BorderColor = new QualifiedName(names.Add("border-color",73), null));
					properties.Add(74, BorderLeft = new QualifiedName(names.Add("border-left",74), null));
					properties.Add(75, BorderLeftColor = new QualifiedName(names.Add("border-left-color",75), null));
					properties.Add(76, BorderLeftStyle = new QualifiedName(names.Add("border-left-style",76), null));
					properties.Add(77, BorderLeftWidth = new QualifiedName(names.Add("border-left-width",77), null));
					properties.Add(78, BorderRight = new QualifiedName(names.Add("border-right",78), null));
					properties.Add(79, BorderRightColor = new QualifiedName(names.Add("border-right-color",79), null));
					properties.Add(80, BorderRightStyle = new QualifiedName(names.Add("border-right-style",80), null));
					properties.Add(81, BorderRightWidth = new QualifiedName(names.Add("border-right-width",81), null));
					properties.Add(82, BorderSpacing = new QualifiedName(names.Add("border-spacing",82), null));
					properties.Add(83, BorderStyle = new QualifiedName(names.Add("border-style",83), null));
					properties.Add(84, BorderTop = new QualifiedName(names.Add("border-top",84), null));
					properties.Add(85, BorderTopColor = new QualifiedName(names.Add("border-top-color",85), null));
					properties.Add(86, BorderTopStyle = new QualifiedName(names.Add("border-top-style",86), null));
					properties.Add(87, BorderTopWidth = new QualifiedName(names.Add("border-top-width",87), null));
					properties.Add(88, BorderWidth = new QualifiedName(names.Add("border-width",88), null));
					properties.Add(89, Bottom	= new QualifiedName(names.Add("bottom",89), null));
					properties.Add(96, CaptionSide = new QualifiedName(names.Add("caption-side",96), null));
					properties.Add(111, Clear	= new QualifiedName(names.Add("clear",111), null));
					properties.Add(112, Clip	= new QualifiedName(names.Add("clip",112), null));
					// Each id is passed both as the table key and to names.Add, so changing one
					// number here changes both the lookup key and the id the string is registered
					// under in the name table.
					properties.Add(122, Color	= new QualifiedName(names.Add("color",122), null));
					properties.Add(132, Content	= new QualifiedName(names.Add("content",132), null));
					properties.Add(140, CounterIncrement = new QualifiedName(names.Add("counter-increment",140), null));
					properties.Add(141, CounterReset = new QualifiedName(names.Add("counter-reset",141), null));
					properties.Add(146, Cue = new QualifiedName(names.Add("cue",146), null));
					properties.Add(147, CueAfter = new QualifiedName(names.Add("cue-after",147), null));
					properties.Add(148, CueBefore = new QualifiedName(names.Add("cue-before",148), null));
					properties.Add(149, Cursor	= new QualifiedName(names.Add("cursor",149), null));
					properties.Add(168, Direction	= new QualifiedName(names.Add("direction",168), null));
					properties.Add(170, Display	= new QualifiedName(names.Add("display",170), null));
					properties.Add(180, Elevation = new QualifiedName(names.Add("elevation",180), null));
					properties.Add(184, EmptyCells = new QualifiedName(names.Add("empty-cells",184), null));
					// The field is assigned inside the Add argument, as here; a field left out of
					// this method stays null, since nothing else here sets it.
					properties.Add(235, Float		= new QualifiedName(names.Add("float",235), null));
					properties.Add(241, Font	= new QualifiedName(names.Add("font",241), null));
					properties.Add(247, FontFamily	= new QualifiedName(names.Add("font-family",247), null));
					properties.Add(248, FontSize	= new QualifiedName(names.Add("font-size",248), null));
					properties.Add(251, FontStyle	= new QualifiedName(names.Add("font-style",251), null));
					properties.Add(252, FontVariant	= new QualifiedName(names.Add("font-variant",252), null));
					properties.Add(253, FontWeight	= new QualifiedName(names.Add("font-weight",253), null));
					// This Hashtable has no string keys, so looking up a property by its text
					// needs the NameTable these names were added to.
					properties.Add(291, Height	= new QualifiedName(names.Add("height",291), null));
					properties.Add(337, LayoutFlow	= new QualifiedName(names.Add("layout-flow",337), null));
					properties.Add(338, Left	= new QualifiedName(names.Add("left",338), null));
					properties.Add(341, LetterSpacing = new QualifiedName(names.Add("letter-spacing",341), null));
					properties.Add(347, LineHeight	= new QualifiedName(names.Add("line-height",347), null));
					properties.Add(350, ListStyle = new QualifiedName(names.Add("list-style",350), null));
					properties.Add(351, ListStyleImage = new QualifiedName(names.Add("list-style-image",351), null));
					properties.Add(352, ListStylePosition = new QualifiedName(names.Add("list-style-position",352), null));
					properties.Add(353, ListStyleType = new QualifiedName(names.Add("list-style-type",353), null));
					properties.Add(357, Margin	= new QualifiedName(names.Add("margin",357), null));
					properties.Add(358, MarginBottom = new QualifiedName(names.Add("margin-bottom",358), null));
					properties.Add(359, MarginLeft	= new QualifiedName(names.Add("margin-left",359), null));
					properties.Add(360, MarginRight = new QualifiedName(names.Add("margin-right",360), null));
					properties.Add(361, MarginTop	= new QualifiedName(names.Add("margin-top",361), null));
					properties.Add(376, MaxHeight = new QualifiedName(names.Add("max-height",376), null));
					properties.Add(377, MaxWidth = new QualifiedName(names.Add("max-width",377), null));
					properties.Add(386, MinHeight = new QualifiedName(names.Add("min-height",386), null));
					properties.Add(387, MinWidth = new QualifiedName(names.Add("min-width",387), null));
					// The id 702 sits out of ascending order between 387 and 444; Hashtable
					// lookups do not depend on insertion order, so where a line sits matters only
					// for reading.
					properties.Add(702, MsoLayoutFlowAlt		= new QualifiedName(names.Add("mso-layout-flow-alt",702), null));
					properties.Add(444, Orphans	= new QualifiedName(names.Add("orphans",444), null));
					properties.Add(445, Outline	= new QualifiedName(names.Add("outline",445), null));
					properties.Add(446, OutlineColor = new QualifiedName(names.Add("outline-color",446), null));
					properties.Add(447, OutlineStyle = new QualifiedName(names.Add("outline-style",447), null));
					properties.Add(448, OutlineWidth = new QualifiedName(names.Add("outline-width",448), null));
					properties.Add(450, Overflow	= new QualifiedName(names.Add("overflow",450), null));
					properties.Add(454, Padding	= new QualifiedName(names.Add("padding",454), null));
					properties.Add(455, PaddingBottom	= new QualifiedName(names.Add("padding-bottom",455), null));
					properties.Add(456, PaddingLeft	= new QualifiedName(names.Add("padding-left",456), null));
					properties.Add(457, PaddingRight	= new QualifiedName(names.Add("padding-right",457), null));
					properties.Add(458, PaddingTop	= new QualifiedName(names.Add("padding-top",458), null));
					properties.Add(459, PageBreakAfter = new QualifiedName(names.Add("page-break-after",459), null));
					properties.Add(460, PageBreakBefore = new QualifiedName(names.Add("page-break-before",460), null));
					properties.Add(461, PageBreakInside = new QualifiedName(names.Add("page-break-inside",461), null));
					properties.Add(470, Pause		= new QualifiedName(names.Add("pause",470), null));
					properties.Add(471, PauseAfter = new QualifiedName(names.Add("pause-after",471), null));
					properties.Add(472, PauseBefore = new QualifiedName(names.Add("pause-before",472), null));
					properties.Add(473, Pitch = new QualifiedName(names.Add("pitch",473), null));
					properties.Add(474, PitchRange = new QualifiedName(names.Add("pitch-range",474), null));
					properties.Add(475, PlayDuring = new QualifiedName(names.Add("play-during",475), null));
					properties.Add(484, position	= new QualifiedName(names.Add("position",484), null));
					properties.Add(493, Quotes	= new QualifiedName(names.Add("quotes",493), null));
					properties.Add(511, Richness = new QualifiedName(names.Add("richness",511), null));
					properties.Add(512, Right	= new QualifiedName(names.Add("right",512), null));
					properties.Add(515, Rotation		= new QualifiedName(names.Add("rotation",515), null));
					properties.Add(545, Speak	= new QualifiedName(names.Add("speak",545), null));
					properties.Add(546, SpeakHeader = new QualifiedName(names.Add("speak-header",546), null));
					properties.Add(547, SpeakNumeral = new QualifiedName(names.Add("speak-numeral",547), null));
					properties.Add(548, SpeakPunctuation = new QualifiedName(names.Add("speak-punctuation",548), null));
					properties.Add(551, SpeechRate = new QualifiedName(names.Add("speech-rate",551), null));
					properties.Add(568, Stress = new QualifiedName(names.Add("stress",568), null));
					properties.Add(597, TableLayout		= new QualifiedName(names.Add("table-layout",597), null));
					// Properties that take keyword values, such as text-align, are registered here
					// by name only; no values or defaults are attached to any entry.
					properties.Add(604, TextAlign	= new QualifiedName(names.Add("text-align",604), null));
					properties.Add(606, TextDecoration	= new QualifiedName(names.Add("text-decoration",606), null));
					properties.Add(607, TextIndent	= new QualifiedName(names.Add("text-indent",607), null));
					properties.Add(610, TextTransform	= new QualifiedName(names.Add("text-transform",610), null));
					properties.Add(621, Top	= new QualifiedName(names.Add("top",621), null));
					properties.Add(636, UnicodeBidi = new QualifiedName(names.Add("unicode-bidi",636), null));
					properties.Add(664, VerticalAlign = new QualifiedName(names.Add("vertical-align",664), null));
					properties.Add(668, Visibility	= new QualifiedName(names.Add("visibility",668), null));
					properties.Add(671, VoiceFamily = new QualifiedName(names.Add("voice-family",671), null));
					properties.Add(672, Volume		= new QualifiedName(names.Add("volume",672), null));
					properties.Add(675, WhiteSpace = new QualifiedName(names.Add("white-space",675), null));
					properties.Add(676, Widows	= new QualifiedName(names.Add("widows",676), null));
					properties.Add(677, Width	= new QualifiedName(names.Add("width",677), null));
					properties.Add(679, WordSpacing	= new QualifiedName(names.Add("word-spacing",679), null));
					// After this last Add the table is complete and visible through Properties.
					// Each field is assigned in the same statement as its Add, before the call
					// runs, so it is set no later than its table entry.
					properties.Add(696, ZIndex	= new QualifiedName(names.Add("z-index",696), null));
				}
			}
		}
	}
}
