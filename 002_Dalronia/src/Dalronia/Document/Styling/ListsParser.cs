/*
 * Reads list definitions from a style-sheet node tree into lookup tables, then uses them to build
 * the label text of numbered paragraphs. ListStyleReader.ReadStyleSheet walks the children and, by
 * element id, hands each one to ReadList, to ReadAbstractList or to the picture-bullet table. Both
 * list readers call ReadLevel, which fills a ListLevel and stores it under its level index in a
 * ListLevelMap. A ListStyle is a ListLevelMap whose lookups fall back to a parent map, so any
 * level it lacks comes from the list it points at. GeneratedElement later reads a ListStyle's
 * levels and their generators to expand the label.
 */
using System;
using System.Collections.Generic;

using Dalronia.Components;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using ElementNode = Dalronia.Components.ElementNode;
using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;

namespace Dalronia.Document.Styling {
	using NameIds = Dalronia.Components.ComponentGroup;
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	/// <summary>
	/// Results build up across ReadStyleSheet calls, and a repeated id replaces the earlier entry
	/// in whichever table it belongs to.
	/// </summary>
	internal class ListStyleReader {
		#region Fields
		#region Private
		/// <summary>
		/// Supplies the Names id table and reads run and font properties into each level's Style
		/// and RunStyle.
		/// </summary>
		private StyleSheetLoader formattingContext;

		/// <summary>
		/// Holds the ListStyle objects built by ReadAbstractList, keyed by the AbstractListId
		/// attribute, and is exposed as ListStyles.
		/// </summary>
		private Dictionary<int, ListStyle> abstractLists;
		/// <summary>
		/// Holds the plain level maps built by ReadList, keyed by ListId; they are read only when
		/// an abstract list names its parent.
		/// </summary>
		private Dictionary<int, ListLevelMap> concreteLists;
		/// <summary>
		/// ReadStyleSheet fills this through the ListElements property, so a dictionary assigned
		/// there receives all later entries.
		/// </summary>
		private Dictionary<int, IXmlNode> imageListItems;

		private NameIds settings;
		#endregion
		#endregion

		#region Properties
		#region Public
		public Dictionary<int, ListStyle> ListStyles {
			get { return abstractLists; }
			set { abstractLists = value; }
		}

		public Dictionary<int, IXmlNode> ListElements {
			get { return imageListItems; }
			set { imageListItems = value; }
		}
		#endregion
		#endregion

		#region Constructors
		/// <summary>
		/// Reads formattingContext.Names at once, so the loader's names must already be set; a null
		/// loader throws NullReferenceException here.
		/// </summary>
		public ListStyleReader(StyleSheetLoader formattingContext) {
			this.formattingContext = formattingContext;
			abstractLists = new Dictionary<int, ListStyle>();
			concreteLists = new Dictionary<int, ListLevelMap>();
			imageListItems = new Dictionary<int, IXmlNode>();
			settings = formattingContext.Names;
		}
		#endregion

		#region Methods
		#region Public
		/// <summary>
		/// Children are handled in document order, and the order matters: an abstract list can only
		/// link to a concrete list that an earlier child has already stored. Children with any
		/// other id are ignored.
		/// </summary>
		public void ReadStyleSheet(IXmlNode node) {
			foreach(ElementNode element in node.Children) {
				switch(element.Name.LocalName.Id) {
					case 947:
						ReadList(element);
						break;
					case 1258:
						ReadAbstractList(element);
						break;
					case 1264:
						// The GetLength value is truncated to an int key, so 2.0 gives key 2; a
						// repeated key replaces the node stored earlier.
						ListElements[(int)element.GetLength(settings.PictureBulletId)] = (IXmlNode)element.FindChild(settings.Url);
						break;
				}
			}
		}
		#endregion

		#region Private
		private void ReadAbstractList(IXmlNode node) {
			// Abstract List
			ListStyle abstractList = new ListStyle();
			// The id is read before the children so the finished ListStyle can be stored under it.
			int abstractListID = (int)((ElementNode)node).GetLength(settings.AbstractListId);

			foreach(ElementNode element in node.Children) {
				switch(element.Name.LocalName.Id) {
					case 948:
						// Links to the concrete list whose ListId equals this child's Value. If
						// that list has not been read yet or does not exist, Parent stays null,
						// and any level this list lacks then comes back null.
						abstractList.Parent = concreteLists.ContainsKey((int)element.GetLength(settings.Value)) ? concreteLists[(int)element.GetLength(settings.Value)] : null;
						break;
					case 1210:
						// Levels go into the ListStyle's own table, so they shadow a parent level
						// with the same index.
						ReadLevel(element, abstractList);
						break;
				}
			}

			// Storing
			abstractLists[abstractListID] = abstractList;
		}

		private void ReadList(IXmlNode node) {
			// Concrete List
			ListLevelMap concreteList = new ListLevelMap();
			int concreteListID = (int)((ElementNode)node).GetLength(settings.ListId);

			// Only children with id 1210 are read as levels; every other child of a concrete list
			// is skipped.
			foreach(IXmlNode element in node.Children) {
				int elementHash = element.Name.LocalName.Id;
				if(elementHash == 1210) {
					// ListLevel
					ReadLevel(element, concreteList);
				}
			}

			// Storing
			concreteLists[concreteListID] = concreteList;
		}

		/// <summary>
		/// Through the virtual indexer, a ListStyle target keeps the level in its own table and a
		/// plain ListLevelMap keeps it in levels.
		/// </summary>
		private void ReadLevel(IXmlNode node, ListLevelMap target) {
			ListLevel listLevel = new ListLevel();

			// GeneratedElement uses these same indices, with its %n placeholder pointing at index
			// n - 1.
			int startLevel = (int)((ElementNode)node).GetLength(settings.LevelIndex);

			foreach(ElementNode element in node.Children) {
				switch(element.Name.LocalName.Id) {
					case 743:
						listLevel.Start = (int)element.GetLength(settings.Value);
						break;
					case 1261:
						listLevel.Format = ReadFormat(element);
						break;
					case 1215:
						listLevel.Text = ((StringAttribute)element.Attributes[settings.StringValue]).Value;
						break;
					case 1211:
						// The attribute's Type code is cast straight to ListStyle2; the Alignment
						// property later turns it into a TabStopKind.
						listLevel.AlignmentSetting = (ListStyle2)((AttributeValue)element.Attributes[settings.StringValue]).Type;
						break;
					case 1299:
						listLevel.Prefix = ((StringAttribute)element.Attributes[settings.Target]).Value;
						break;
					case 1288:
						// Paragraph properties go into Style, and font properties (the next case)
						// go into RunStyle.
						formattingContext.ReadRunProperties(element, null, listLevel.Style);
						break;
					case 1315:
						formattingContext.ReadFontProperties(element, listLevel.RunStyle);
						break;
					case 1213:
						listLevel.Indent = (int)element.GetLength(settings.Value);
						break;
					case 1366:
						listLevel.TabStop = (TabKind)element.Attributes[settings.Suffix].Type;
						break;
				}
			}

			// Postprocess
			listLevel.Style.Resolve();
			// The generator is built only after every child has been read, because Start and
			// Format can arrive in any order and CreateGenerator reads both. A level without a
			// format child keeps the Decimal default from the constructor.
			listLevel.CreateGenerator();

			// Storing
			target[startLevel] = listLevel;
		}

		/// <summary>
		/// A value whose Type is not -1 is cast directly to SortKind. Otherwise the attribute's
		/// Number picks the format: 3 gives UpperLetter, while 0, 5 or a missing attribute give
		/// Decimal.
		/// </summary>
		private SortKind ReadFormat(ElementNode element) {
			if(element.Attributes[settings.NumberFormat] != null && element.Attributes[settings.NumberFormat].Type != -1) {
				return (SortKind)element.Attributes[settings.NumberFormat].Type;
			}

			// Number is truncated to int, so 2.9 selects LowerRoman.
			int type = element.Attributes[settings.NumberFormat] == null ? 0 : (int)((LengthValue)element.Attributes[settings.NumberFormat]).Number;
			switch(type) {
				case 1: return SortKind.UpperRoman;
				case 2: return SortKind.LowerRoman;
				case 3: return SortKind.UpperLetter;
				case 4: return SortKind.LowerLetter;
				default: return SortKind.Decimal;
			}
		}
		#endregion
		#endregion
	}

	/// <summary>
	/// Holds one list level's settings as read by ReadLevel. The defaults are Decimal format, a Tab
	/// tab stop, Indent -1 and TemplateIndex -1, and each stays unless a child element sets it.
	/// </summary>
	public class ListLevel {
		#region Fields
		#region Private
		private int start;
		private SortKind format;
		private string text;
		private ListStyle2 alignment;
		private Style style, runStyle;
		private string prefix;
		/// <summary>
		/// ListStyleReader never sets this, so it stays 0 after reading.
		/// </summary>
		private int order;

		/// <summary>
		/// Built by CreateGenerator from Format and Start, and left null for formats that print no
		/// number.
		/// </summary>
		private Dalronia.Publisher.PageNumber.NumberStyle generator;
		#endregion
		#endregion

		#region Properties
		#region Public
		public TabKind TabStop {
			get { return tabStop; }
			set { tabStop = value; }
		}

		public int Indent {
			get { return indent; }
			set { indent = value; }
		}

		public string Prefix {
			get { return prefix; }
			set { prefix = value; }
		}

		private TabKind tabStop = TabKind.Tab;
		private int indent = -1;
		#endregion
		#endregion

		#region Constructors
		/// <summary>
		/// Style ends with Type List2 and RunStyle with Type Run; the loader later fills both
		/// objects in place during ReadLevel.
		/// </summary>
		public ListLevel() {
			style = new Style();
			style.Type = ParagraphKind.Paragraph;

			runStyle = new Style();
			runStyle.Type = ParagraphKind.Run;

			style.Type = ParagraphKind.List2;
			format = SortKind.Decimal;
		}
		#endregion

		#region Properties
		#region Public
		public Dalronia.Publisher.PageNumber.NumberStyle Generator {
			get { return generator; }
			set { generator = value; }
		}

		public Style RunStyle {
			get { return runStyle; }
			set { runStyle = value; }
		}

		public int Start {
			get { return start; }
			set { start = value; }
		}

		public SortKind Format {
			get { return format; }
			set { format = value; }
		}

		public string Text {
			get { return text; }
			set { text = value; }
		}

		/// <summary>
		/// Any stored value other than Center, Left or Right gives Left.
		/// </summary>
		public TabStopKind Alignment {
			get {
				switch(alignment) {
					case ListStyle2.Center: return TabStopKind.Center;
					case ListStyle2.Left: return TabStopKind.Left;
					case ListStyle2.Right: return TabStopKind.Right;
				}
				return TabStopKind.Left;
			}
		}

		public ListStyle2 AlignmentSetting {
			get { return alignment; }
			set { alignment = value; }
		}

		public Style Style {
			get { return style; }
			set { style = value; }
		}

		public int Order {
			get { return order; }
			set { order = value; }
		}

		/// <summary>
		/// The picture bullet of the level (a key of ListStyleReader.ListElements); -1 for none.
		/// </summary>
		public int TemplateIndex {
			get { return templateIndex; }
			set { templateIndex = value; }
		}

		private int templateIndex = -1;
		#endregion
		#endregion

		#region Methods
		#region Public
		/// <summary>
		/// Generators are offset by Start - 1, so Start 1 gives offset 0 and Start 5 gives offset
		/// 4: GetString(n) is the n-th number of the list (n from 1), as NumberingLevel seeds its
		/// twin. Unnumbered, None and unknown formats get no generator, so Generator can be null.
		/// </summary>
		public void CreateGenerator() {
			switch(format) {
				case SortKind.Decimal:
					generator = new Dalronia.Publisher.PageNumber.DecimalStyle(Start - 1, "", "");
					break;
				case SortKind.Unnumbered:
					generator = null;
					break;
				// Cardinal gets the same decimal generator as Decimal, so both print digits.
				case SortKind.Cardinal:
					generator = new Dalronia.Publisher.PageNumber.DecimalStyle(Start - 1, "", "");
					break;
				case SortKind.UpperRoman:
					generator = new Dalronia.Publisher.PageNumber.RomanStyle(Start - 1, "", "", true);
					break;
				case SortKind.LowerRoman:
					generator = new Dalronia.Publisher.PageNumber.RomanStyle(Start - 1, "", "", false);
					break;
				case SortKind.LowerLetter:
					generator = new Dalronia.Publisher.PageNumber.RepeatedLetterStyle(Start - 1, "", "", "abcdefghijklmnopqrstuvwxyz");
					break;
				case SortKind.UpperLetter:
					generator = new Dalronia.Publisher.PageNumber.RepeatedLetterStyle(Start - 1, "", "", "ABCDEFGHIJKLMNOPQRSTUVWXYZ");
					break;
				case SortKind.None:
					generator = null;
					break;
				default:
					generator = null;
					break;
			}
		}
		#endregion
		#endregion
	}

	public class ListLevelMap {
		#region Fields
		#region Internal
		/// <summary>
		/// A plain dictionary lookup, so reading a level that was never stored throws
		/// KeyNotFoundException.
		/// </summary>
		internal Dictionary<int, ListLevel> levels;
		#endregion
		#endregion

		#region Constructors
		public ListLevelMap() {
			levels = new Dictionary<int, ListLevel>();
		}
		#endregion

		#region Properties
		#region Public
		public virtual ListLevel this[int level] {
			get { return levels[level]; }
			set { levels[level] = value; }
		}
		#endregion
		#endregion
	}

	/// <summary>
	/// Stores its levels in ownLevels rather than the base table. A lookup checks ownLevels first,
	/// then the parent, and returns null when there is no parent.
	/// </summary>
	public class ListStyle : ListLevelMap {
		#region Fields
		#region Private
		private Dictionary<int, ListLevel> ownLevels;
		private ListLevelMap parent;
		#endregion
		#endregion

		#region Constructors
		public ListStyle() {
			ownLevels = new Dictionary<int, ListLevel>();
		}
		#endregion

		#region Properties
		#region Public
		public override ListLevel this[int level] {
			get {
				if(ownLevels.ContainsKey(level)) {
					return ownLevels[level];
				} else {
					if(parent == null)
						return null;
					// A plain ListLevelMap parent throws for a missing level, while a ListStyle
					// parent goes on up its own chain.
					return parent[level];
				}
			}
			set { ownLevels[level] = value; }
		}

		public ListLevelMap Parent {
			get { return parent; }
			set { parent = value; }
		}
		#endregion
		#endregion
	}

	/// <summary>
	/// The label of a numbered paragraph (the text StyleSheetLoader puts in front of it): the
	/// level's text (e.g. "%1.%2.") with each %n replaced by the running number of level n in
	/// that level's format. The counter holds the count of items before this one at each level
	/// (0 for the first), so the item's number is count + 1 (GetString counts from 1). A level
	/// without a generator (bullet, none) adds nothing for its %n, so a bullet level gives its
	/// text as it is. The label is taken when the node is made.
	/// </summary>
	internal class GeneratedElement : TextNode {
		private readonly int level;
		private readonly ListStyle definition;

		public GeneratedElement(int count, int level, ListStyle definition, LevelCounter counter, QualifiedName name, IXmlNode parent, XmlTree tree, string text, TextRunContainer.CharClass kind)
			: base(name, parent, tree, text, kind) {
			this.level = level;
			this.definition = definition;
			// With no level or no Text, the node keeps the text passed to the base constructor;
			// otherwise the expanded level text is appended to that text.
			ListLevel current = definition[level];
			if(current != null && current.Text != null) {
				System.Text.StringBuilder label = new System.Text.StringBuilder(text);
				string levelText = current.Text;
				for(int i = 0; i < levelText.Length; i++) {
					// Only %1 to %9 are placeholders. A % before any other character, or at the
					// end, is copied as is, so "%0" stays "%0".
					if(levelText[i] == '%' && i + 1 < levelText.Length && levelText[i + 1] >= '1' && levelText[i + 1] <= '9') {
						// %n refers to level index n - 1, so %1 means level 0.
						int referenced = levelText[i + 1] - '1';
						ListLevel numbered = definition[referenced];
						if(numbered != null && numbered.Generator != null) {
							// The node's own level uses count and every other level uses counter.
							// For example, level text "%1.%2." at level 1, with counter[0] = 3,
							// count = 2 and decimal generators starting at 1, gives "4.3.".
							label.Append(numbered.Generator.GetString((referenced == level ? count : counter[referenced]) + 1));
						}
						// Skips the digit so it is not copied after its number.
						i++;
					} else {
						label.Append(levelText[i]);
					}
				}
				Text = label.ToString();
			}
		}

		public int Level {
			get { return level; }
		}

		public ListStyle Definition {
			get { return definition; }
		}
	}
}
