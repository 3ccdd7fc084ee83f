namespace Dalronia.Text {
	using TextData = Dalronia.TextData;
	using FillRule = Dalronia.Xml.Attributes.FillRule;
	/// <summary>
	/// Defines the current text state.
	/// </summary>
	public class TextFormat : System.IEquatable<TextFormat> {
		private LineBreakKind decoration;
		private HyphenKind script;
		private bool isScriptActive;
		private JustifyKind capitalization;
	
		private readonly Dalronia.Fonts.FontSpec font;
		private double size;
		private bool isDecorationActive;
		private readonly TextData.SimpleFuzzy element;
		private CharacterGroup pen;
		private TextMarkers flags;
		private double spacing = double.NaN;
		private bool isAutoLeading = true;
	
		private TextFormat(TextData.SimpleFuzzy element, Dalronia.Fonts.FontSpec font) {
			this.element = element;
			this.font = font;
		}
	
		/// <summary>
		/// Initializes a new instance of the <see cref="Dalronia.Text.TextFormat"/> class.
		/// </summary>
		/// <param name="font">The default text font.</param>
		/// <param name="size">The default font size.</param>
		public TextFormat(Dalronia.Fonts.FontSpec font, double size) {
			this.font = font;
			this.size = size;
		}
	
		private TextFormat(TextFormat val, TextData.SimpleFuzzy element, Dalronia.Fonts.FontSpec font) {
			decoration = val.decoration;
			script = val.script;
			isScriptActive = val.isScriptActive;
			capitalization = val.capitalization;
			this.font = font;
			size = val.size;
			spacing = val.spacing;
			isAutoLeading = val.isAutoLeading;
			isDecorationActive = val.isDecorationActive;
			this.element = element;
			pen = val.pen;
			flags = val.flags;
		}
	
		public CharacterGroup Paint {
			get {
				return pen;
			}
		}
		public TextMarkers Flags {
			get {
				return flags;
			}
		}
		/// <summary>
		/// Gets the text endings mode.
		/// </summary>
		/// <value>The text endings mode.</value>
		public LineBreakKind Decoration {
			get {
				return decoration;
			}
		}
	
		/// <summary>
		/// Gets the white space processing mode.
		/// </summary>
		/// <value>The white space mode.</value>
		public HyphenKind Script {
			get {
				return script;
			}
		}
	
		/// <summary>
		/// Gets a value indicating whether words and hyphenated text fragments are allowed to break across lines.
		/// </summary>
		/// <value>
		/// <c>true</c> if hyphenated text fragments are allowed to break across lines; otherwise, <c>false</c>.
		/// </value>
		public bool IsScriptActive {
			get {
				return isScriptActive;
			}
		}
	
		/// <summary>
		/// Gets the justification mode.
		/// </summary>
		/// <value>The justification mode.</value>
		public JustifyKind Capitalization {
			get {
				return capitalization;
			}
		}
	
		/// <summary>
		/// Gets the default font.
		/// </summary>
		public Dalronia.Fonts.FontSpec Font {
			get {
				return font;
			}
		}
	
		/// <summary>
		/// Gets the default font size.
		/// </summary>
		public double Size {
			get {
				return size;
			}
		}
	
		/// <summary>
		/// Gets a value indicating whether the current text is surrounded by spaces. Default value is <c>true</c>.
		/// </summary>
		public bool IsAutoLeading {
			get {
				return isAutoLeading;
			}
		}
	
		/// <summary>
		/// Gets the relative line spacing coefficient (or NaN if not specified).
		/// </summary>
		public double Spacing {
			get {
				return spacing;
			}
		}
	
		/// <summary>
		/// Gets a value indicating whether hanging words and hyphenated text fragments are allowed to break across lines.
		/// </summary>
		/// <value>
		/// <c>true</c> if hanging words and hyphenated text fragments are allowed to break across lines; otherwise, <c>false</c>.
		/// </value>
		public bool IsDecorationActive {
			get {
				return isDecorationActive;
			}
		}
	
		/// <summary>
		/// Gets the layout element.
		/// </summary>
		public TextData.SimpleFuzzy Element {
			get {
				return element;
			}
		}
	
		/// <summary>
		/// Determines the equality of texts states.
		/// </summary>
		/// <param name="obj">The object to compare with the current object.</param>
		/// <returns>
		/// <c>true</c> if the specified object is equal to the current object; otherwise, <c>false</c>.
		/// </returns>
		public bool Equals(TextFormat obj) {
			if (object.ReferenceEquals(null, obj)) {
				return false;
			}
			if (object.ReferenceEquals(this, obj)) {
				return true;
			}
			return obj.decoration == decoration
				&& obj.script == script
				&& obj.isScriptActive == isScriptActive
				&& obj.capitalization == capitalization
				&& Utils.Equals(obj.font, font)
				&& obj.size == size
				&& obj.spacing.Equals(spacing)
				&& obj.isAutoLeading == isAutoLeading
				&& obj.isDecorationActive == isDecorationActive
				&& Utils.Equals(obj.element, element)
				&& object.ReferenceEquals(pen, obj.pen)
				&& flags == obj.flags;
		}
	
		/// <summary>
		/// Determines the equality of texts states.
		/// </summary>
		/// <param name="obj">The object to compare with the current object.</param>
		/// <returns>
		/// <c>true</c> if the specified object is equal to the current object; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object obj) {
			if (object.ReferenceEquals(null, obj)) {
				return false;
			}
			if (object.ReferenceEquals(this, obj)) {
				return true;
			}
			return Equals(obj as TextFormat);
		}
	
		/// <summary>
		/// Returns a hash code based on the values of all the fields of this instance.
		/// </summary>   
		/// <returns>A hash code.</returns>
		public override int GetHashCode() {
			// The pen is left out of the hash, which still keeps equal formats at equal hashes
			// because Equals requires the same pen instance. Each step multiplies by 397 and XORs
			// in the next field, and int overflow wraps silently.
			int hash = (byte)decoration;
			hash = hash * 397 ^ (byte)script;
			hash = hash * 397 ^ (isScriptActive ? 1 : 0);
			hash = hash * 397 ^ (byte)capitalization;
			hash = hash * 397 ^ (font != null ? font.GetHashCode() : 0);
			hash = hash * 397 ^ size.GetHashCode();
			// NaN spacing hashes the same every time and Equals uses double.Equals, so two formats
			// with unspecified spacing match, whereas NaN == NaN would be false.
			hash = hash * 397 ^ spacing.GetHashCode();
			hash = hash * 397 ^ (isAutoLeading ? 1 : 0);
			hash = hash * 397 ^ (isDecorationActive ? 1 : 0);
			hash = hash * 397 ^ (element != null ? element.GetHashCode() : 0);
			hash = hash * 397 ^ (int)flags;
			return hash;
		}
	
		/// <summary>
		/// Defines the current text state (implementation for text from styles).
		/// </summary>
		public class StyleBuilder : TextFormat, Dalronia.Xml.Attributes.IAttributeEvaluator {
			private readonly Dalronia.Collections.Set<TextFormat> items;
	
			private TextFormat templ;
			private readonly Dalronia.Collections.ChainedDictionary<int, AttributeHandler> effects = new Dalronia.Collections.ChainedDictionary<int, AttributeHandler>();
			private Dalronia.Xml.Attributes.IAttributeEvaluator resolver;
			internal TextFormat parentOverride;
			private readonly double rootFontSize;
			private readonly Dalronia.Publisher.Configuration.FontSettings fontSettings;
			private double lineHeight = 1.2;
	
			/// <summary>
			/// The constructor resets from the template straight away, so the builder starts in the
			/// default state. A null item set turns off caching in Create.
			/// </summary>
			public StyleBuilder(Dalronia.Collections.Set<TextFormat> items, TextFormat templ, TextData.SimpleFuzzy.SimpleBuilder element, Dalronia.Fonts.FontSpec.FontBuilder font, Dalronia.Publisher.Configuration.FontSettings fontSettings, double rootFontSize)
			: base(element, font) {
				this.items = items;
				this.fontSettings = fontSettings;
				this.rootFontSize = rootFontSize;
				this.templ = templ;
				Reset();
			}
	
			public Dalronia.Xml.Attributes.IAttributeEvaluator Resolver {
				get {
					return resolver;
				}
				set {
					resolver = value;
				}
			}
	
			public void AddEffect(int id, AttributeHandler handler) {
				AttributeHandler existing;
				if (!effects.TryGetValue(id, out existing)) {
					effects.Add(id, handler);
				} else {
					// A second handler for the same id is combined into a multicast delegate, so
					// all handlers run in the order they were added.
					effects[id] = existing + handler;
				}
			}
	
			/// <summary>
			/// Gets or sets the default text format.
			/// </summary>
			/// <value>The template.</value>
			public TextFormat DefaultFormat {
				get {
					return templ;
				}
				set {
					templ = value;
				}
			}
	
			/// <summary>
			/// Gets or sets the text endings mode.
			/// </summary>
			/// <value>The text endings mode.</value>
			public new LineBreakKind Decoration {
				get {
					return decoration;
				}
				set {
					decoration = value;
				}
			}
	
			/// <summary>
			/// Gets or sets the white space processing mode.
			/// </summary>
			/// <value>The white space mode.</value>
			public new HyphenKind Script {
				get {
					return script;
				}
				set {
					script = value;
				}
			}
	
			/// <summary>
			/// Gets or sets a value indicating whether words and hyphenated text fragments are allowed to break across lines.
			/// </summary>
			/// <value>
			/// <c>true</c> if hyphenated text fragments are allowed to break across lines; otherwise, <c>false</c>.
			/// </value>
			public new bool IsScriptActive {
				get {
					return isScriptActive;
				}
				set {
					isScriptActive = value;
				}
			}
	
			/// <summary>
			/// Gets or sets the justification mode.
			/// </summary>
			/// <value>The justification mode.</value>
			public new JustifyKind Capitalization {
				get {
					return capitalization;
				}
				set {
					capitalization = value;
				}
			}
	
			/// <summary>
			/// Gets the default font.
			/// </summary>
			public new Dalronia.Fonts.FontSpec.FontBuilder Font {
				get {
					return (Dalronia.Fonts.FontSpec.FontBuilder)font;
				}
			}
	
			/// <summary>
			/// Gets or sets the pen.
			/// </summary>
			/// <value>The pen.</value>
			public new CharacterGroup Paint {
				get {
					return pen;
				}
				set {
					pen = value;
				}
			}
	
			/// <summary>
			/// Gets or sets the default font size.
			/// </summary>
			public new double Size {
				get {
					return size;
				}
				set {
					size = value;
				}
			}
	
			/// <summary>
			/// Gets or sets the relative line spacing coefficient (or NaN if not specified).
			/// </summary>
			public new double Spacing {
				get {
					return spacing;
				}
				set {
					spacing = value;
				}
			}
	
			/// <summary>
			/// Gets or sets a value indicating whether the current text is surrounded by spaces. Default value is <c>true</c>.
			/// </summary>
			public new bool IsAutoLeading {
				get {
					return isAutoLeading;
				}
				set {
					isAutoLeading = value;
				}
			}
	
			/// <summary>
			/// Gets or sets a value indicating whether hanging words and hyphenated text fragments are allowed to break across lines.
			/// </summary>
			/// <value>
			/// <c>true</c> if hanging words and hyphenated text fragments are allowed to break across lines; otherwise, <c>false</c>.
			/// </value>
			public new bool IsDecorationActive {
				get {
					return isDecorationActive;
				}
				set {
					isDecorationActive = value;
				}
			}
	
			/// <summary>
			/// Gets or sets the flags.
			/// </summary>
			/// <value>The flags.</value>
			public new TextMarkers Flags {
				get {
					return flags;
				}
				set {
					flags = value;
				}
			}
	
			/// <summary>
			/// Gets the layout element.
			/// </summary>
			public new TextData.SimpleFuzzy.SimpleBuilder Element {
				get {
					return (TextData.SimpleFuzzy.SimpleBuilder)element;
				}
			}
	
			/// <summary>
			/// A null source leaves the builder as it is. The level argument is not read here.
			/// </summary>
			public void Set(TextFormat other, int level) {
				if (other == null) {
					return;
				}
				decoration = other.decoration;
				script = other.script;
				isScriptActive = other.isScriptActive;
				capitalization = other.capitalization;
				// The font and element builders are filled in place, not replaced, since their
				// fields are readonly and Create copies from them later.
				Font.Set(other.font);
				size = other.size;
				spacing = other.spacing;
				isAutoLeading = other.isAutoLeading;
				isDecorationActive = other.isDecorationActive;
				flags = other.flags;
				Element.Set(other.element, 0);
				pen = other.pen;
			}
			public void Reset() {
				Set(templ, 0);
			}
	
			public TextFormat Create() {
				TextFormat result;
				if (items != null) {
					// The set hashes and compares this builder through TextFormat.Equals and
					// GetHashCode, which read only the base fields, so the builder can be looked
					// up as if it were a finished format.
					int hash = items.GetHashCode(this);
					int index = items.FindEntry(this, hash);
					if (index == -1) {
						// A new immutable copy is made only on a cache miss; its element and font
						// come from the builders' own Create calls, so later edits to this builder
						// cannot reach the shared instance.
						result = new TextFormat(this, Element.Create(), Font.Create());
						items.AddEntry(hash, result, 1);
					} else {
						result = items.Entries[index].Key;
						// On a hit the existing instance is returned and its use count is raised,
						// so callers must treat formats from Create as shared and never change
						// them.
						++items.Entries[index].value;
					}
				} else {
					result = new TextFormat(this, Element.Create(), Font.Create());
				}
				// Create always ends by resetting the builder to the template, so the next node
				// starts from the defaults rather than from this node's values.
				Reset();
				return result;
			}
	
			/// <summary>
			/// Copies the inherited attributes from the parent format.
			/// </summary>
			/// <param name="node">The node whose format is applied.</param>
			public void ApplyFormat(Dalronia.Xml.IXmlNode node) {
				// When bit 4 of Depth is clear, or there is no node, the whole parent format is
				// copied, element included; otherwise only the inherited text properties are
				// copied and the element keeps its current state.
				if (node == null || (node.Depth & 4) == 0) {
					Set(ParentFormat, 0);
				} else {
					CopyInherited(ParentFormat);
				}
			}
	
			/// <summary>
			/// Assigns specified attributes.
			/// </summary>
			/// <param name="node">The node holding the specified attributes.</param>
			/// <remarks>Unlike <see cref="Reset"/> this method does not change unspecified attributes.</remarks>
			public void ApplyAttributes(Dalronia.Xml.IXmlNode node) {
				if (node != null) {
					// Nodes without bit 4 set in Depth are skipped entirely, so their attributes
					// never reach the builder and the line metrics stay as they were.
					if ((node.Depth & 4) == 0) {
						return;
					}
					// The three line metric parts are gathered across the whole attribute loop and
					// applied once at the end, so a later specific attribute overrides the part
					// set by an earlier shared one or by the font shorthand, and attribute order
					// matters.
					Dalronia.Xml.IAttribute top = null;
					Dalronia.Xml.IAttribute middle = null;
					Dalronia.Xml.IAttribute bottom = null;
					Dalronia.Xml.AttributeFactory factory = null;
					foreach (var value in node.Attributes) {
						switch (value.Key.Id) {
							case 289:
								ApplyFontShorthand(value.Value, ref top, ref middle, ref bottom);
								break;
							case 301:
								ApplyFontStyle(value.Value);
								break;
							case 302:
								ApplyFontVariant(value.Value);
								break;
							case 303:
								ApplyFontWeight(value.Value);
								break;
							case 298:
								ApplySize(value.Value);
								break;
							case 299:
								ApplyLineHeight(value.Value);
								break;
							case 296:
								ApplyFontFamily(value.Value);
								break;
							case 806:
								ApplyDecorations(value.Value);
								break;
							case 443:
								// This attribute sets all three parts at once; the matching
								// factory is kept so inherited values can be resolved later.
								Dalronia.Xml.IAttribute shared = value.Value;
								bottom = shared;
								middle = shared;
								top = shared;
								factory = value.Key;
								break;
							case 446:
								top = value.Value;
								factory = value.Key;
								break;
							case 447:
								middle = value.Value;
								factory = value.Key;
								break;
							case 445:
								bottom = value.Value;
								factory = value.Key;
								break;
							case 864:
								ApplyWhiteSpace(value.Value);
								break;
							case 811:
								ApplyTextJustify(value.Value);
								break;
							// This attribute is handled nowhere here and is also kept away from
							// the registered effects.
							case 706:
								break;
							default: {
								AttributeHandler handler;
								// Any other attribute goes to the handlers registered through
								// AddEffect; attributes with no handler are ignored.
								if (effects.TryGetValue(value.Key.Id, out handler)) {
									handler.Invoke(this, value, node);
								}
							} break;
						}
					}
					ApplyLineMetrics(top, middle, bottom, node, factory);
				}
			}
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private void CopyFont(TextFormat other) {
				Font.Set(other.Font);
				Size = other.Size;
				Spacing = other.Spacing;
			}
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private void CopyWhiteSpace(TextFormat other) {
				IsDecorationActive = other.IsDecorationActive;
				IsScriptActive = other.IsScriptActive;
				Decoration = other.Decoration;
				Script = other.Script;
			}
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private void CopyInherited(TextFormat other) {
				CopyFont(other);
				CopyWhiteSpace(other);
				Capitalization = other.Capitalization;
				// The text-decoration lines reach the text of descendants that set text properties
				// of their own, as the box layout's TextStyle builder copies its flags (CopyStyle).
				flags = other.flags;
				// The pen is shared by reference, which matches Equals comparing pens by
				// reference.
				pen = other.pen;
			}
			public TextFormat ParentFormat {
				get {
					// Without an override, the template also serves as the parent, so inherited
					// values fall back to the defaults.
					return parentOverride ?? templ;
				}
				set {
					parentOverride = value;
				}
			}
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private void ApplyFontShorthand(Dalronia.Xml.IAttribute value, ref Dalronia.Xml.IAttribute top, ref Dalronia.Xml.IAttribute middle, ref Dalronia.Xml.IAttribute bottom) {
				if (value != null) {
					switch (value.Type) {
						case 0:
						case 1:
						case 2:
						case 3:
						case 4:
						case 5:
						case 6:
							// Keyword values from 0 to 6 reset the font to the parent's font, size
							// and spacing without reading any parts.
							CopyFont(ParentFormat);
							break;
						case -5: {
								// A list value is expected to hold exactly six items in a fixed
								// order: style, variant, weight, size, line metric, family. The
								// font is first reset from the template, so parts left unset fall
								// back to the default and not to the parent.
								CopyFont(templ);
								Dalronia.Xml.Attributes.ListValue list = AsList(value);
								ApplyFontStyle(list.Items[0]);
								ApplyFontVariant(list.Items[1]);
								ApplyFontWeight(list.Items[2]);
								ApplySize(list.Items[3]);
								// The single line metric part of the shorthand is used for top,
								// middle and bottom alike; it only takes effect through
								// ApplyLineMetrics after the loop.
								top = middle = bottom = list.Items[4];
								ApplyFontFamily(list.Items[5]);
							}
							break;
					}
				}
			}
			public void ApplyDecorations(Dalronia.Xml.IAttribute value) {
				if (value != null) {
					switch (value.Type) {
						case -5: {
								Dalronia.Xml.Attributes.ListValue list = AsList(value);
								foreach (Dalronia.Xml.IAttribute item in list.Items) {
									switch (item.Type) {
										case 1:
											flags &= ~(TextMarkers.Underline | TextMarkers.Overline | TextMarkers.LineThrough | TextMarkers.Blink);
											break;
										case 2:
											flags |= TextMarkers.Underline;
											break;
										case 3:
											flags &= ~TextMarkers.Underline;
											break;
										case 4:
											flags |= TextMarkers.Overline;
											break;
										case 5:
											flags &= ~TextMarkers.Overline;
											break;
										case 6:
											flags |= TextMarkers.LineThrough;
											break;
										case 7:
											flags &= ~TextMarkers.LineThrough;
											break;
										case 8:
											flags |= TextMarkers.Blink;
											break;
										case 9:
											flags &= ~TextMarkers.Blink;
											break;
									}
								}
							}
							break;
					}
				}
	
			}
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			public void ApplySize(Dalronia.Xml.IAttribute value) {
				if (value != null) {
					switch (value.Type) {
						case 1:
							// Keyword sizes step by powers of the configured scale around the
							// default size; with a default of 12 and a scale of 1.2, the smallest
							// step gives 12 / 1.728 ≈ 6.94 and the largest 12 × 1.728 ≈ 20.74.
							Size = fontSettings.DefaultFontSize / System.Math.Pow(fontSettings.DefaultFontSizeScale, 3);
							break;
						case 2:
							Size = fontSettings.DefaultFontSize / System.Math.Pow(fontSettings.DefaultFontSizeScale, 2);
							break;
						case 3:
							Size = fontSettings.DefaultFontSize / fontSettings.DefaultFontSizeScale;
							break;
						case 4:
							Size = fontSettings.DefaultFontSize;
							break;
						case 5:
							Size = fontSettings.DefaultFontSize * fontSettings.DefaultFontSizeScale;
							break;
						case 6:
							Size = fontSettings.DefaultFontSize * System.Math.Pow(fontSettings.DefaultFontSizeScale, 2);
							break;
						case 7:
							Size = fontSettings.DefaultFontSize * System.Math.Pow(fontSettings.DefaultFontSizeScale, 3);
							break;
						case 8:
							// These two keywords scale the parent's size by one step up or down,
							// not the default size.
							Size = ParentFormat.Size * fontSettings.DefaultFontSizeScale;
							break;
						case 9:
							Size = ParentFormat.Size / fontSettings.DefaultFontSizeScale;
							break;
						case 0:
							Size = ParentFormat.Size;
							break;
						case -1:
							// Explicit lengths are resolved against the parent format, so em and
							// percent refer to the parent's size; zero and negative results are
							// ignored and the size is kept.
							double length = ((Dalronia.Xml.Attributes.LengthAttribute)value).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, new ScaledResolver(rootFontSize, resolver), ParentFormat);
							if (length > 0) {
								Size = length;
							}
							break;
					}
				}
			}
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private void ApplyFontStyle(Dalronia.Xml.IAttribute value) {
				if (value != null) {
					switch (value.Type) {
						case 1:
							Font.Style = Dalronia.Fonts.FontStyle.Normal;
							break;
						case 3:
							Font.Style = Dalronia.Fonts.FontStyle.Italic;
							break;
						case 2:
							Font.Style = Dalronia.Fonts.FontStyle.Oblique;
							break;
						case 4:
							Font.Style = Dalronia.Fonts.FontStyle.BackSlanted;
							break;
						case 0:
							Font.Style = ParentFormat.Font.Style;
							break;
					}
				}
			}
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private void ApplyFontVariant(Dalronia.Xml.IAttribute value) {
				if (value != null) {
					switch (value.Type) {
						case 1:
							Font.Stretch = Dalronia.Fonts.FontWidth.Normal;
							break;
						case 2:
							Font.Stretch = Dalronia.Fonts.FontWidth.SmallCaps;
							break;
						case 0:
							Font.Stretch = ParentFormat.Font.Stretch;
							break;
					}
				}
			}
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private void ApplyFontWeight(Dalronia.Xml.IAttribute value) {
				if (value != null) {
					switch (value.Type) {
						case 2:
							Font.Weight = 700;
							break;
						case 1:
							Font.Weight = 400;
							break;
						case 4:
							Font.Weight = Dalronia.Fonts.FontWeight.GetLighter(ParentFormat.Font.Weight);
							break;
						case 3:
							Font.Weight = Dalronia.Fonts.FontWeight.GetBolder(ParentFormat.Font.Weight);
							break;
						case 0:
							Font.Weight = ParentFormat.Font.Weight;
							break;
						case -3:
							int weight = ((Dalronia.Xml.Attributes.IntegerAttribute)value).Value;
							// Only multiples of 100 from 100 to 900 are taken; any other number
							// leaves the weight unchanged.
							if ((weight % 100) == 0 && weight >= 100 && weight <= 900) {
								Font.Weight = weight;
							}
							break;
					}
				}
			}
			/// <summary>
			/// A list value (type -5) as the parsers give it: a ListValue, or a ListAttribute (font-family,
			/// text-decoration and the value lists), whose items are read alike.
			/// </summary>
			private static Dalronia.Xml.Attributes.ListValue AsList(Dalronia.Xml.IAttribute value) {
				Dalronia.Xml.Attributes.ListAttribute other = value as Dalronia.Xml.Attributes.ListAttribute;
				return other != null ? new Dalronia.Xml.Attributes.ListValue(other.Items.ToArray()) : (Dalronia.Xml.Attributes.ListValue)value;
			}
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private void ApplyFontFamily(Dalronia.Xml.IAttribute value) {
				if (value != null) {
					switch (value.Type) {
						case -5: {
								// The family list is cleared before adding, so a new list replaces
								// the current families and does not extend them.
								Font.Families.Reset();
								foreach (var text in (AsList(value)).Items) {
									switch (text.Type) {
										case 3:
											Font.Families.Add(Dalronia.Fonts.FontCharset.Italic2);
											break;
										case 4:
											Font.Families.Add(Dalronia.Fonts.FontCharset.Serif);
											break;
										case 5:
											Font.Families.Add(Dalronia.Fonts.FontCharset.Monospace);
											break;
										case 2:
											Font.Families.Add(Dalronia.Fonts.FontCharset.Width2);
											break;
										case 1:
											Font.Families.Add(Dalronia.Fonts.FontCharset.Weight);
											break;
										case -2:
											Font.Families.Add(text.ToString());
											break;
									}
								}
							}
							break;
						case 0:
							Font.Families.Set(ParentFormat.Font.Families);
							break;
					}
				}
	
			}
	
			public double LineHeight {
				get {
					return lineHeight;
				}
				set {
					lineHeight = value;
				}
			}
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private void ApplyLineMetrics(Dalronia.Xml.IAttribute top, Dalronia.Xml.IAttribute middle, Dalronia.Xml.IAttribute bottom, Dalronia.Xml.IXmlNode node, Dalronia.Xml.AttributeFactory factory) {
				TextData.Data.TriangularBuilder metrics = Element.Data;
				if (top == null && middle == null && bottom == null) {
					// With no line metric given the nearest ancestor's line-height is inherited: a
					// number times Size, a length as the parent computed it. With none, or normal,
					// all three parts get lineHeight times Size, for example 1.2 × 10 = 12.
					Dalronia.Xml.IAttribute ancestor = null;
					for (Dalronia.Xml.IXmlNode parent = node.Parent; parent != null && ancestor == null; parent = parent.Parent)
						ancestor = parent.Attributes == null ? null : parent.Attributes.Get(443);
					Dalronia.Xml.Attributes.NumberAttribute number = ancestor as Dalronia.Xml.Attributes.NumberAttribute;
					if (number != null && number.Unit == Dalronia.Xml.Attributes.AttributeKind.None)
						metrics.Set(number.Number * Size, true, true, true, 1);
					else if (ancestor != null && ancestor.Type == -1)
						Element.Set(ParentFormat.element, 0);
					else
						metrics.Set(lineHeight * Size, true, true, true, 1);
					return;
				}
				bool replan = false;
				double topLength, middleLength, bottomLength;
				if (top != null) {
					switch (top.Type) {
						case 0:
							// An inherited value is replaced by the resolved value and the method
							// runs again once all parts are seen, so the resolved value is
							// applied. If resolving returns another inherited value, the recursion
							// does not stop.
							top = factory.GetEffectiveValue(node, top);
							replan = true;
							break;
						case 1:
							metrics.UpdateLow(lineHeight * Size, 1);
							break;
						case -1:
							// Lengths are resolved through this builder with the relative mode, so
							// em and percent units scale by the current Size; a NaN result leaves
							// that part unchanged.
							topLength = ((Dalronia.Xml.Attributes.LengthAttribute)top).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, this, LengthMode.Relative);
							if (!double.IsNaN(topLength)) {
								metrics.UpdateLow(topLength, 1);
							}
							break;
					}
				}
				if (middle != null) {
					switch (middle.Type) {
						case 0:
							middle = factory.GetEffectiveValue(node, middle);
							replan = true;
							break;
						case 1:
							metrics.UpdateMode(lineHeight * Size, 1);
							break;
						case -1:
							middleLength = ((Dalronia.Xml.Attributes.LengthAttribute)middle).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, this, LengthMode.Relative);
							if (!double.IsNaN(middleLength)) {
								metrics.UpdateMode(middleLength, 1);
							}
							break;
					}
				}
				if (bottom != null) {
					switch (bottom.Type) {
						case 0:
							bottom = factory.GetEffectiveValue(node, bottom);
							replan = true;
							break;
						case 1:
							metrics.UpdateHigh(lineHeight * Size, 1);
							break;
						case -1:
							bottomLength = ((Dalronia.Xml.Attributes.LengthAttribute)bottom).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, this, LengthMode.Relative);
							if (!double.IsNaN(bottomLength)) {
								metrics.UpdateHigh(bottomLength, 1);
							}
							break;
					}
				}
				// The second pass also reapplies parts that were already set, which gives the same
				// result because those values do not change.
				if (replan) {
					ApplyLineMetrics(top, middle, bottom, node, factory);
				}
			}
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private void ApplyLineHeight(Dalronia.Xml.IAttribute value) {
				if (value != null) {
					switch (value.Type) {
						case 1:
							Spacing = double.NaN;
							break;
						case 0:
							Spacing = ParentFormat.Spacing;
							break;
						case -1:
							// A line height length is read without units or context and kept as a
							// relative coefficient; the "normal" keyword clears it back to NaN.
							Spacing = ((Dalronia.Xml.Attributes.LengthAttribute)value).GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, null);
							break;
					}
				}
			}
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private void ApplyWhiteSpace(Dalronia.Xml.IAttribute value) {
				if (value != null) {
					switch (value.Type) {
						case 0:
							CopyWhiteSpace(ParentFormat);
							break;
						// Each keyword sets all four white space fields together, so none keeps a
						// value from an earlier setting.
						case 1:
							Script = HyphenKind.Collapse;
							IsScriptActive = true;
							Decoration = LineBreakKind.Wrap;
							IsDecorationActive = true;
							break;
						case 2:
							Script = HyphenKind.Preserve;
							IsScriptActive = false;
							Decoration = LineBreakKind.Preserve;
							IsDecorationActive = false;
							break;
						case 3:
							Script = HyphenKind.Collapse;
							IsScriptActive = true;
							Decoration = LineBreakKind.Wrap;
							IsDecorationActive = false;
							break;
					}
				}
			}
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private void ApplyTextJustify(Dalronia.Xml.IAttribute value) {
				if (value != null) {
					switch (value.Type) {
						case 1:
							Capitalization = JustifyKind.Auto;
							break;
						case 3:
							Capitalization = JustifyKind.Distribute;
							break;
						case 4:
							Capitalization = JustifyKind.None;
							break;
						case 2:
							Capitalization = JustifyKind.InterWord;
							break;
						case 0:
							Capitalization = ParentFormat.Capitalization;
							break;
					}
				}
			}
			/// <summary>
			/// Maps a relative unit to its size in absolute units and rewrites the kind to the
			/// absolute one, so the caller's conversion factor then works between absolute kinds.
			/// Root units use the root font size, em and unitless use the current size, and percent
			/// one hundredth of it; for a 10-unit size, 50% gives a factor of 0.1 per unit.
			/// </summary>
			private double GetUnitFactor(ref Dalronia.Xml.Attributes.AttributeKind kind) {
				switch (kind) {
					case Dalronia.Xml.Attributes.AttributeKind.Absolute3:
						kind = Dalronia.Xml.Attributes.AttributeKind.Absolute2;
						return rootFontSize;
	
					case Dalronia.Xml.Attributes.AttributeKind.None:
					case Dalronia.Xml.Attributes.AttributeKind.Em:
						kind = Dalronia.Xml.Attributes.AttributeKind.Absolute2;
						return size;
	
					case Dalronia.Xml.Attributes.AttributeKind.Relative2:
						kind = Dalronia.Xml.Attributes.AttributeKind.Absolute2;
						return size / 100;
	
					default:
						return 1;
				}
			}
	
			double Dalronia.Xml.Attributes.IAttributeEvaluator.GetScaledValue(Dalronia.Xml.Attributes.AttributeKind from, Dalronia.Xml.Attributes.AttributeKind to, object context) {
				double val = 1;
	
				LengthMode mode = (LengthMode)context;
				if (mode == LengthMode.Relative) {
					// The ratio of the two unit factors turns one relative unit into another, for
					// example em into root units as size divided by rootFontSize.
					val = GetUnitFactor(ref from) / GetUnitFactor(ref to);
				}
				return val * Dalronia.Xml.UnitMath.GetFactor(from, to);
			}
	
			double Dalronia.Xml.Attributes.IAttributeEvaluator.GetOperandValue(Dalronia.Xml.Attributes.AttributeKind from, Dalronia.Xml.Attributes.AttributeKind to, FillRule rule, out Dalronia.Xml.Attributes.AttributeKind resultKind, object context) {
				return Dalronia.Xml.UnitMath.ConvertFallback(from, to, rule, out resultKind, this, context);
			}
	
			Dalronia.Xml.IAttribute Dalronia.Xml.Attributes.IAttributeEvaluator.SelectAttribute(Dalronia.Xml.IAttribute[] values, Tag tag, object context) {
				return null;
			}
	
			/// <summary>
			/// Resolves units for font sizes, where em and percent must refer to the context
			/// format's size and the root unit to the root font size; other units go to the wrapped
			/// resolver.
			/// </summary>
			private class ScaledResolver : Dalronia.Xml.Attributes.IAttributeEvaluator {
				private double rootFontSize;
				private readonly Dalronia.Xml.Attributes.IAttributeEvaluator resolver;
				public ScaledResolver(double rootFontSize, Dalronia.Xml.Attributes.IAttributeEvaluator resolver) {
					this.rootFontSize = rootFontSize;
					this.resolver = resolver;
				}
	
				public double GetScaledValue(Dalronia.Xml.Attributes.AttributeKind from, Dalronia.Xml.Attributes.AttributeKind to, object context) {
					switch (from) {
						case Dalronia.Xml.Attributes.AttributeKind.Em:
							// The context is expected to be the TextFormat passed as context by
							// the length call, here the parent format.
							return ((TextFormat)context).size * Dalronia.Xml.UnitMath.Convert(Dalronia.Xml.Attributes.AttributeKind.Absolute2, to, null, null);
						case Dalronia.Xml.Attributes.AttributeKind.Relative2:
							return ((TextFormat)context).size * Dalronia.Xml.UnitMath.Convert(Dalronia.Xml.Attributes.AttributeKind.Absolute2, to, null, null) / 100;
						case Dalronia.Xml.Attributes.AttributeKind.None:
						case Dalronia.Xml.Attributes.AttributeKind.Absolute3:
							return rootFontSize * Dalronia.Xml.UnitMath.Convert(Dalronia.Xml.Attributes.AttributeKind.Absolute2, to, null, null);
					}
					return Dalronia.Xml.UnitMath.Convert(from, to, resolver, null);
				}
	
				public double GetOperandValue(Dalronia.Xml.Attributes.AttributeKind from, Dalronia.Xml.Attributes.AttributeKind to, FillRule rule, out Dalronia.Xml.Attributes.AttributeKind resultKind, object context) {
					return Dalronia.Xml.UnitMath.Convert(from, to, rule, out resultKind, resolver, null);
				}
	
				public Dalronia.Xml.IAttribute SelectAttribute(Dalronia.Xml.IAttribute[] values, Tag tag, object context) {
					return Dalronia.Xml.UnitMath.EvaluateFunction(values, tag, this, context);
				}
			}
	
			public delegate void AttributeHandler(StyleBuilder builder, System.Collections.Generic.KeyValuePair<Dalronia.Xml.AttributeFactory, Dalronia.Xml.IAttribute> attribute, Dalronia.Xml.IXmlNode node);
	
			private enum LengthMode : int {
				Relative = 0,
			}
		}
	}

	/// <summary>
	/// How white space around line feeds is treated (TextFormat.Decoration); the values follow the
	/// white-space-treatment keyword codes. TextLayout hides white space after a line feed for
	/// IgnoreAfterSeparator, before one for IgnoreBeforeSeparator, and on both sides for
	/// IgnoreAroundSeparator; None leaves white space as it is.
	/// </summary>
	public enum LineBreakKind : byte {
		None = 0,
		Ignore = 1,
		Preserve = 2,
		IgnoreBeforeSeparator = 3,
		IgnoreAfterSeparator = 4,
		IgnoreAroundSeparator = 5,
		// The name StyleBuilder gives the treatment of white-space "normal" and "nowrap".
		Wrap = IgnoreAroundSeparator,
		// The Word default text format's treatment (ReportFormatter): a value of its own.
		Auto = 6,
	}

	/// <summary>
	/// How line feeds are treated (TextFormat.Script); the values follow the linefeed-treatment
	/// keyword codes.
	/// </summary>
	public enum HyphenKind : byte {
		None = 0,
		Ignore = 1,
		Preserve = 2,
		TreatAsSpace = 3,
		TreatAsZeroWidthSpace = 4,
		// The name StyleBuilder gives the treatment of white-space "normal" and "nowrap".
		Collapse = TreatAsSpace,
		// The Word default text format's treatment (ReportFormatter): a value of its own.
		Auto = 5,
	}

	/// <summary>
	/// The text-transform of a format (TextFormat.Capitalization); the values follow the
	/// text-transform keyword codes, with None at 0.
	/// </summary>
	public enum JustifyKind : byte {
		None = 0,
		Capitalize = 1,
		Uppercase = 2,
		Lowercase = 3,
		// The names StyleBuilder reads the keywords 1, 2 and 3 by.
		Auto = Capitalize,
		InterWord = Uppercase,
		Distribute = Lowercase,
		// The Word default text format's value (ReportFormatter): a value of its own.
		Distributed = 4,
	}

	/// <summary>
	/// The text-decoration lines of a format (TextFormat.Flags).
	/// </summary>
	[System.Flags]
	public enum TextMarkers {
		None = 0,
		Underline = 1,
		Overline = 2,
		LineThrough = 4,
		Blink = 8,
	}
}
