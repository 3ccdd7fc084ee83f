/*
 * Models a VML-style shape element: its parsed attributes, its formula guides and adjust values,
 * and the sub-elements it draws with. Static attribute handlers parse raw attribute text onto the
 * nearest `FormulaShape` and record the parsed value in an `Attributes` table. `Init` creates
 * default sub-elements and merges in the template shape, which is found through the parent group
 * by the `type` attribute. It then copies shape attributes onto the sub-elements, swaps in child
 * elements and initializes them. `Extent`, `Offset`, `Formulas` and `Adjust` fall back to the
 * parent group or the template when unset. `Arrange` records the base size that `ConvertUnit`
 * scales by. `Render` builds the transform and draws each sub-element.
 */
namespace Dalronia.XML.Shapes {
using Quadrilateral = Dalronia.Core.Quadrilateral;
using Rectangle2 = Dalronia.Core.Rectangle2;
    using System;
    using System.Collections;
    using Dalronia.Collections;
    using Dalronia.Core;
    using Dalronia.XML.Vml.Drawing;
    using Dalronia.Drawing;
    using Dalronia.Drawing.Document;
    
    
    internal class FormulaShape : DrawingElement, ILengthContext {
        
        /// <summary>
        /// These ids match the ones registered in `formulaNames`, and `Add` switches on them to
        /// decide how many arguments to parse.
        /// </summary>
        public const int Value = 2;
        
        public const int Sum = 3;
        
        public const int Product = 4;
        
        public const int Mid = 5;
        
        public const int Abs = 6;
        
        public const int Min = 7;
        
        public const int Max = 8;
        
        public const int If = 9;
        
        public const int Mod = 10;
        
        public const int Atan2 = 11;
        
        public const int Sin = 12;
        
        public const int Cos = 13;
        
        public const int CosAtan2 = 14;
        
        public const int SinAtan2 = 15;
        
        public const int Sqrt = 16;
        
        public const int SumAngle = 17;
        
        public const int Ellipse = 18;
        
        public const int Tan = 19;
        
        /// <summary>
        /// Maps formula names to the ids above. Both "product" and "prod" map to 4, and a name that
        /// is not in the table looks up as id 0.
        /// </summary>
        private static  NameTable formulaNames;
        
        private  ArrayList adjustValues;
        
        private  CoordinatePair extent;
        
        private  CoordinatePair offset;
        
        internal  UnitLength LeftValue;
        
        internal  UnitLength TopValue;
        
        internal  bool Filled;
        
        internal  bool Stroked;
        
        internal  UnitLength HandleX;
        
        internal  UnitLength HandleY;
        
        internal  UnitLength CornerRadius;
        
        private  FormulaShape templateShape;
        
        private  PageFlags owner;
        
        /// <summary>
        /// Cleared by `Init` when the shape carries its own extent or offset attribute. While set,
        /// an unset `Extent` or `Offset` is taken from the parent group.
        /// </summary>
        private  bool inheritExtent = true;
        
        private  bool inheritOffset = true;
        
        private  ArrayList formulas = new ArrayList();
        
        private  double rotation;
        
        /// <summary>
        /// Default is 100 until `Arrange` sees a positive size. `ConvertUnit` divides by
        /// `baseWidth` to scale absolute units into shape units.
        /// </summary>
        public  double baseWidth = 100;
        
        public  double baseHeight = 100;
        
        public static readonly XmlTreeParser.AttributeParseHandler ReadAdjust;
        
        public static readonly XmlTreeParser.AttributeParseHandler ReadPosition;
        
        public static readonly XmlTreeParser.AttributeParseHandler ReadExtent;
        
        public static readonly XmlTreeParser.AttributeParseHandler ReadStroked;
        
        public static readonly XmlTreeParser.AttributeParseHandler ReadFilled;
        
        public static readonly XmlTreeParser.AttributeParseHandler ReadHandle;
        
        private  PathShape path;
        
        private  ShapeFill fill;
        
        private  LineStyle lineStyle;
        
        private  RotatedTextBox textBox;
        
        private  TextPathElement textPath;
        
        private  ShadowEffect shadow;
        
        private  GradientSettings gradient;
        
        private  BehaviorSettings behavior;
        
        private  ShapeContainer parentGroup;
        
        private  RgbColorValue pattern;
        
        private  AffineMatrix transform;
        
        /// <summary>
        /// Creates the delegates the tree parser calls for attribute values, then fills the formula
        /// name table.
        /// </summary>
        static FormulaShape() {
            ReadAdjust = new XmlTreeParser.AttributeParseHandler(ParseAdjust);
            ReadPosition = new XmlTreeParser.AttributeParseHandler(ParsePosition);
            ReadExtent = new XmlTreeParser.AttributeParseHandler(ParseExtent);
            ReadStroked = new XmlTreeParser.AttributeParseHandler(ParseStroked);
            ReadFilled = new XmlTreeParser.AttributeParseHandler(ParseFilled);
            ReadHandle = new XmlTreeParser.AttributeParseHandler(ParseHandle);
            formulaNames = new NameTable(Ellipse, NameTable.Default);
            formulaNames.Add("val", 2);
            formulaNames.Add("sum", 3);
            formulaNames.Add("product", 4);
            formulaNames.Add("prod", 4);
            formulaNames.Add("mid", 5);
            formulaNames.Add("abs", 6);
            formulaNames.Add("min", 7);
            formulaNames.Add("max", 8);
            formulaNames.Add("if", 9);
            formulaNames.Add("mod", 10);
            formulaNames.Add("atan2", 11);
            formulaNames.Add("sin", 12);
            formulaNames.Add("cos", 13);
            formulaNames.Add("cosatan2", 14);
            formulaNames.Add("sinatan2", 15);
            formulaNames.Add("sqrt", 16);
            formulaNames.Add("sumangle", 17);
            formulaNames.Add("ellipse", 18);
            formulaNames.Add("tan", 19);
        }
        
        /// <summary>
        /// The parser constructor gives unitless zero position and handle values, filled and
        /// stroked set to true, an empty adjust list, and a 0.75 Pica corner radius. The
        /// parameterless constructor leaves all of these at their language defaults: null, false or
        /// zero.
        /// </summary>
        public FormulaShape(QualifiedName name, IXmlNode parent, ElementInfo info) : 
                base(name, parent, info) {
            this.LeftValue = new UnitLength(0, LengthUnit.None);
            this.TopValue = new UnitLength(0, LengthUnit.None);
            this.Filled = true;
            this.Stroked = true;
            this.HandleX = new UnitLength(0, LengthUnit.None);
            this.HandleY = new UnitLength(0, LengthUnit.None);
            this.Adjust = new ArrayList();
            this.CornerRadius = new UnitLength(0.75, LengthUnit.Pica);
        }
        
        public FormulaShape() : 
                base() {
        }
        
        public override void Arrange(Rectangle2 bounds) {
            base.Arrange(bounds);
            // The rotation matrix is built about the centre of the incoming bounds, before any
            // widening below. Its centre therefore reflects the original box.
            AffineMatrix matrix = AffineMatrix.CreateRotation(this.rotation, (bounds.Left / 2.0) + (bounds.Right / 2.0), (bounds.Top / 2.0) + (bounds.Bottom / 2.0));
            // A box with no width or height gets `CornerRadius` (in Pica) added on that side, so
            // the rotated result and the stored base size stay non-empty.
            if ((bounds.Width <= 0)) {
                bounds.Right += this.CornerRadius.GetLength(LengthUnit.Pica, this);
            }
            if ((bounds.Height <= 0)) {
                bounds.Top += this.CornerRadius.GetLength(LengthUnit.Pica, this);
            }
            // Replaces `bounds` with the axis-aligned box around the rotated rectangle. Only a
            // positive width or height is kept as the base size used by `ConvertUnit`. For
            // example, bounds of 200 by 100 with no rotation give a `baseWidth` of 200.
            bounds.CopyFrom(matrix.Transform(new Quadrilateral(bounds)).GetBounds());
            if ((bounds.Width > 0)) {
                this.baseWidth = bounds.Width;
            }
            if ((bounds.Height > 0)) {
                this.baseHeight = bounds.Height;
            }
        }
        
        private static void ParseAdjust(XmlReaderBase source, ElementInfo info, IXmlNode node) {
            FormulaShape shape;
            
            int position = 0;
            // Walks up from the node being parsed to the nearest `FormulaShape`, which owns the
            // adjust list.
            for (; ((shape = (node as FormulaShape)) == null); node = node.Parent) {
            }

            TextSlice input = source.AttributeValue;
            ArrayList list = new ArrayList();
            bool first = true;
            // Reads a comma-separated list of unit values. The first value is read without needing
            // a comma, and every later one needs a comma before it. An entry that does not parse
            // is stored as a unitless zero.
            while ((first || input.ExpectChar(',', ref position))) {
                first = false;
                UnitLength length = CssValueParser.ParseUnitValue(source.AttributeValue, ref position);
                if ((length == null)) {
                    length = new UnitLength(0, LengthUnit.None);
                }
                list.Add(length);
            }
            // If the text was not consumed to its end, the attribute goes to validation and
            // nothing is stored on the shape.
            if ((position != input.Length)) {
                ElementInfo.ValidateAttribute(source, info, node);
                return;
            }
            if ((list.Count == 0)) {
                shape.Adjust = null;
                return;
            }
            // The list is stored on the owning shape, but the `ValueList` attribute is recorded on
            // the parsed node.
            shape.Adjust = list;
            node.Attributes.Add(source.CurrentAttributeTag, new ValueList(shape.Adjust));
        }
        
        private static void ParsePosition(XmlReaderBase source, ElementInfo info, IXmlNode node) {
            
            int position = 0;
            FormulaShape shape = (node as FormulaShape);
            // Expects two unit values in sequence, left then top. If either fails, the attribute
            // goes to validation and no `CoordinatePair` is recorded.
            shape.LeftValue = CssValueParser.ParseUnitValue(source.AttributeValue, ref position);
            if ((shape.LeftValue == null)) {
                ElementInfo.ValidateAttribute(source, info, node);
                return;
            }
            shape.TopValue = CssValueParser.ParseUnitValue(source.AttributeValue, ref position);
            if ((shape.TopValue == null)) {
                ElementInfo.ValidateAttribute(source, info, node);
                return;
            }
            node.Attributes.Add(source.CurrentAttributeTag, new CoordinatePair(shape.LeftValue, shape.TopValue));
        }
        
        private static void ParseExtent(XmlReaderBase source, ElementInfo info, IXmlNode node) {
            
            int position = 0;
            CoordinatePair pair = CoordinatePair.TryParsePair(source.AttributeValue, ref position);
            if ((pair == null)) {
                ElementInfo.ValidateAttribute(source, info, node);
                return;
            }
            ((FormulaShape)(node)).extent = pair;
            node.Attributes.Add(source.CurrentAttributeTag, pair);
        }
        
        private static void ParseStroked(XmlReaderBase source, ElementInfo info, IXmlNode node) {
            
            int position = 0;
            // `BoolParser` writes straight into `Stroked`. When parsing succeeds, the attribute is
            // stored as a true or false token matching the parsed value.
            if (BoolParser.Parse(source.AttributeValue, ref position, out ((FormulaShape)(node)).Stroked)) {
                if (((FormulaShape)(node)).Stroked) {
                    node.Attributes.Add(source.CurrentAttributeTag, new Token(2, "true"));
                }
                else {
                    node.Attributes.Add(source.CurrentAttributeTag, new Token(3, "false"));
                }
            }
            else {
                ElementInfo.ValidateAttribute(source, info, node);
            }
        }
        
        public static void ParseFilled(XmlReaderBase source, ElementInfo info, IXmlNode node) {
            
            int position = 0;
            // Same pattern as `ParseStroked`, writing into `Filled`.
            if (BoolParser.Parse(source.AttributeValue, ref position, out ((FormulaShape)(node)).Filled)) {
                if (((FormulaShape)(node)).Filled) {
                    node.Attributes.Add(source.CurrentAttributeTag, new Token(2, "true"));
                }
                else {
                    node.Attributes.Add(source.CurrentAttributeTag, new Token(3, "false"));
                }
            }
            else {
                ElementInfo.ValidateAttribute(source, info, node);
            }
        }
        
        private static FormulaShape FindOwnerShape(IXmlNode node) {
            FormulaShape result;
            // Stops at the first ancestor-or-self that is a `FormulaShape`.
            for (; ((result = (node as FormulaShape)) == null); node = node.Parent) {
            }
            return result;
        }
        
        private static void ParseHandle(XmlReaderBase source, ElementInfo info, IXmlNode node) {
            
            int position = 0;
            // The handle belongs to the owning shape, so both the fields and the attribute are set
            // on that shape rather than on the node being parsed.
            FormulaShape shape = FormulaShape.FindOwnerShape(node);
            shape.HandleX = CssValueParser.ParseUnitValue(source.AttributeValue, ref position);
            if ((shape.HandleX == null)) {
                ElementInfo.ValidateAttribute(source, info, node);
                return;
            }
            shape.HandleY = CssValueParser.ParseUnitValue(source.AttributeValue, ref position);
            if ((shape.HandleY == null)) {
                ElementInfo.ValidateAttribute(source, info, node);
                return;
            }
            shape.Attributes.Add(source.CurrentAttributeTag, new CoordinatePair(shape.HandleX, shape.HandleY));
        }
        
        public static void ParseRadius(System.Xml.XmlReader reader, ElementInfo info, IXmlNode node, QualifiedName name) {
            
            int position = 0;
            // Unlike the other handlers, this one reads from a `System.Xml.XmlReader` and gets the
            // attribute name passed in. It converts the reader's value to a `TextSlice` before
            // parsing.
            UnitLength length = CssValueParser.ParseUnitValue(((TextSlice)(reader.Value)), ref position);
            if ((length == null)) {
                ElementInfo.ReadAttribute(reader.Value, name, reader);
                return;
            }
            (node as FormulaShape).CornerRadius = length;
            node.Attributes.Add(name, length);
        }
        
        public static FormulaShape FindShapeAncestor(IXmlNode from) {
            FormulaShape result = null;
            // Unlike `FindOwnerShape`, stops at the root and returns null when no ancestor-or-self
            // is a `FormulaShape`.
            for (; ((from != null) 
                        && ((result = (from as FormulaShape)) == null)); from = from.Parent) {
            }
            return result;
        }
        
        public ILengthValue this[int index] {
            get {
                // Reads through `Formulas`, so it can return a template's guide. An index at or
                // past the count returns null.
                if ((index >= this.Formulas.Count)) {
                    return null;
                }
                return ((ILengthValue)(this.Formulas[index]));
            }
        }
        
        /// <summary>
        /// Parses one formula line: a name, then its arguments. An unknown name (id 0) adds
        /// nothing.
        /// </summary>
        public void Add(TextSlice input) {
            int first = 0;
            System.Text.StringBuilder output = CssValueParser.ReadIdentifier(input, ref first);
            int kind;
            if (((kind = FormulaShape.formulaNames.Lookup(output, 0, output.Length).Id) == 0)) {
                return;
            }
            // Arguments are parsed in order from the same position. `val`, `abs` and `sqrt` take
            // one argument. `mid`, `min`, `max`, `atan2`, `sin`, `cos` and `tan` take two. `sum`,
            // `product`, `if`, `mod`, `cosatan2`, `sinatan2`, `sumangle` and `ellipse` take three.
            // Unused argument slots are passed as null.
            switch (kind) {
                case 2:
                case 6:
                case 16:
                    FormulaOperation single = new FormulaOperation(GuideReference.ParseGuideValue(input, ref first), null, null, kind);
                    this.formulas.Add(single);
                    break;
                case 5:
                case 7:
                case 8:
                case 11:
                case 12:
                case 13:
                case 19:
                    FormulaOperation pair = new FormulaOperation(GuideReference.ParseGuideValue(input, ref first), GuideReference.ParseGuideValue(input, ref first), null, kind);
                    this.formulas.Add(pair);
                    break;
                case 3:
                case 4:
                case 9:
                case 10:
                case 14:
                case 15:
                case 17:
                case 18:
                    FormulaOperation triple = new FormulaOperation(GuideReference.ParseGuideValue(input, ref first), GuideReference.ParseGuideValue(input, ref first), GuideReference.ParseGuideValue(input, ref first), kind);
                    this.formulas.Add(triple);
                    break;
                default:
                    break;
            }
        }
        
        public ShapeFill Fill {
            get => this.fill;
            set => this.fill = value;
        }
        
        public ShadowEffect Outline {
            get => this.shadow;
            set => this.shadow = value;
        }
        
        internal PathShape Path {
            get => this.path;
            set => this.path = value;
        }
        
        internal LineStyle Glow {
            get => this.lineStyle;
            set => this.lineStyle = value;
        }
        
        internal RotatedTextBox TextBox {
            get => this.textBox;
            set => this.textBox = value;
        }
        
        internal TextPathElement Connections {
            get => this.textPath;
            set => this.textPath = value;
        }
        
        internal GradientSettings Gradient {
            get => this.gradient;
            set => this.gradient = value;
        }
        
        /// <summary>
        /// The result is cached only once a group ancestor is found. Without one, every call walks
        /// the ancestor chain again and returns null.
        /// </summary>
        public ShapeContainer ParentGroup {
            get {
                if ((this.parentGroup != null)) {
                    return this.parentGroup;
                }
                for (IXmlNode node = this.Parent; node != null; node = node.Parent) {
                    if ((node.Name == VmlSchema.Group)) {
                        this.parentGroup = ((ShapeContainer)(node));
                        break;
                    }
                }
                return this.parentGroup;
            }
        }
        
        /// <summary>
        /// Needs both a parent group and a `type` attribute. The template is looked up by that
        /// attribute's string among the group's children. A null lookup is not cached, so it is
        /// tried again on the next call.
        /// </summary>
        public FormulaShape TemplateShape {
            get {
                if ((this.templateShape != null)) {
                    return this.templateShape;
                }
                else if ((this.ParentGroup != null)) {
                    if ((this.Attributes[VmlSchema.type] != null)) {
                        this.templateShape = this.ParentGroup.FindChild(this.Attributes[VmlSchema.type].ToString());
                        return this.templateShape;
                    }
                    return null;
                }
                else {
                    return null;
                }
            }
        }
        
        public RgbColorValue Pattern {
            get => this.pattern;
            set => this.pattern = value;
        }
        
        /// <summary>
        /// When unset and inheritance is allowed, the group's extent is cached into this shape. A
        /// later change to the group's extent is then not seen here.
        /// </summary>
        public virtual CoordinatePair Extent {
            get {
                if ((this.extent == null)) {
                    if (((this.ParentGroup != null) 
                                && this.inheritExtent)) {
                        this.extent = this.ParentGroup.Extent;
                        return this.extent;
                    }
                    return null;
                }
                return this.extent;
            }
            set {
                this.extent = value;
            }
        }
        
        public virtual CoordinatePair Offset {
            get {
                if ((this.offset == null)) {
                    if (((this.ParentGroup != null) 
                                && this.inheritOffset)) {
                        this.offset = this.ParentGroup.Offset;
                        return this.offset;
                    }
                    return null;
                }
                return this.offset;
            }
            set {
                this.offset = value;
            }
        }
        
        /// <summary>
        /// Built once from `Offset`, `Extent` and the group's bounds. If `VmlHelper` returns null,
        /// the group's own transform is used instead. `Render` replaces this value on every draw.
        /// </summary>
        public virtual AffineMatrix Transform {
            get {
                if ((this.transform != null)) {
                    return this.transform;
                }
                this.transform = VmlHelper.CreateMatrix(this.Offset, this.Extent, this.ParentGroup.Bounds);
                if ((this.transform == null)) {
                    this.transform = this.parentGroup.Transform;
                    return this.transform;
                }
                return this.transform;
            }
            set {
                this.transform = value;
            }
        }
        
        public PageFlags Owner {
            get => this.owner;
            set => this.owner = value;
        }
        
        /// <summary>
        /// An empty own list falls back to the template's `Formulas` property, so the lookup can
        /// chain through several templates.
        /// </summary>
        public ArrayList Formulas {
            get {
                if ((this.formulas.Count == 0)) {
                    if ((this.TemplateShape != null)) {
                        return this.TemplateShape.Formulas;
                    }
                    return this.formulas;
                }
                return this.formulas;
            }
            set {
                this.formulas = value;
            }
        }
        
        /// <summary>
        /// A null or empty own list falls back to the template's raw `adjustValues` field rather
        /// than its property. This fallback therefore reaches one template level only.
        /// </summary>
        public ArrayList Adjust {
            get {
                if ((this.adjustValues == null)) {
                    if ((this.TemplateShape != null)) {
                        return this.TemplateShape.adjustValues;
                    }
                    return null;
                }
                else if ((this.adjustValues.Count == 0)) {
                    if ((this.TemplateShape != null)) {
                        return this.TemplateShape.adjustValues;
                    }
                    return this.adjustValues;
                }
                return this.adjustValues;
            }
            set {
                this.adjustValues = value;
            }
        }
        
        public BehaviorSettings Behavior {
            get => this.behavior;
            set => this.behavior = value;
        }
        
        /// <summary>
        /// Defaults are created first so every sub-element field is non-null even when no child
        /// element supplies it. A `ShapeType` element stops here. Any other shape merges its
        /// template, then gets a 0,0 offset and a 1000 by 1000 extent if still unset.
        /// </summary>
        internal virtual void Init() {
            this.lineStyle = new LineStyle();
            this.fill = new ShapeFill();
            this.shadow = new ShadowEffect();
            this.textBox = new RotatedTextBox();
            this.textPath = new TextPathElement();
            this.path = new PathShape();
            this.gradient = new GradientSettings();
            if (this.Name.Equals(VmlSchema.ShapeType)) {
                return;
            }
            this.MergeFrom(this.TemplateShape);
            if ((this.offset == null)) {
                this.offset = new CoordinatePair(new NumberLength(0), new NumberLength(0));
            }
            if ((this.extent == null)) {
                this.extent = new CoordinatePair(new NumberLength(1000), new NumberLength(1000));
            }
            // The first pass copies the listed attribute ids onto the default sub-elements, and
            // picks up the pattern colour, extent and offset. A shape that carries its own extent
            // or offset stops inheriting it from the group.
            foreach (DictionaryEntry entry in this.Attributes) {
                switch (((QualifiedName)(entry.Key)).Id) {
                    case 464:
                    case 641:
                        CopyAttribute(this.path, entry);
                        break;
                    case 436:
                    case 573:
                    case 581:
                    case 583:
                    case 698:
                        CopyAttribute(this.lineStyle, entry);
                        break;
                    case 106:
                        this.pattern = ((RgbColorValue)(entry.Value));
                        break;
                    case 223:
                    case 226:
                    case 699:
                        CopyAttribute(this.fill, entry);
                        break;
                    case 139:
                        this.extent = ((CoordinatePair)(entry.Value));
                        this.inheritExtent = false;
                        break;
                    case 137:
                        this.offset = ((CoordinatePair)(entry.Value));
                        this.inheritOffset = false;
                        break;
                }
            }
            // Child elements matched by name id replace the defaults and are initialized against
            // this shape. A `behavior` child is only stored, not initialized.
            foreach (DrawingElement obj in this.Children) {
                switch (obj.Name.Id) {
                    case 134218192:
                        this.path = ((PathShape)(obj));
                        this.path.Init(this);
                        break;
                    case 134218301:
                        this.lineStyle = ((LineStyle)(obj));
                        this.lineStyle.Init(this);
                        break;
                    case 134217951:
                        this.fill = ((ShapeFill)(obj));
                        this.fill.Init(this);
                        break;
                    case 134218261:
                        this.shadow = ((ShadowEffect)(obj));
                        this.shadow.Init(this);
                        break;
                    case 134218037:
                        this.gradient = ((GradientSettings)(obj));
                        this.gradient.Init(this);
                        break;
                    case 134218341:
                        this.textBox = ((RotatedTextBox)(obj));
                        this.textBox.Init(this);
                        break;
                    case 134218340:
                        this.textPath = ((TextPathElement)(obj));
                        this.textPath.Init(this);
                        break;
                    case 134218313:
                        this.behavior = ((BehaviorSettings)(obj));
                        break;
                }
            }
            // A second copy pass reaches child elements that replaced the defaults above. Because
            // `CopyAttribute` only adds attributes the element lacks, a child's own values win
            // over the shape's.
            foreach (DictionaryEntry entry in this.Attributes) {
                switch (((QualifiedName)(entry.Key)).Id) {
                    case 464:
                    case 641:
                        CopyAttribute(this.path, entry);
                        break;
                    case 436:
                    case 573:
                    case 581:
                    case 583:
                    case 698:
                        CopyAttribute(this.lineStyle, entry);
                        break;
                    case 106:
                        this.pattern = ((RgbColorValue)(entry.Value));
                        break;
                    case 223:
                    case 226:
                    case 699:
                        CopyAttribute(this.fill, entry);
                        break;
                    case 139:
                        this.extent = ((CoordinatePair)(entry.Value));
                        break;
                    case 137:
                        this.offset = ((CoordinatePair)(entry.Value));
                        break;
                }
            }
            // Every sub-element is initialized again now that it holds the copied attributes. The
            // `behavior` element is not.
            this.lineStyle.Init(this);
            this.fill.Init(this);
            this.shadow.Init(this);
            this.textBox.Init(this);
            this.path.Init(this);
            this.gradient.Init(this);
            // When the text path is enabled, `Outline` is told not to use the path.
            if (this.textPath.Enabled) {
                this.Outline.UsePath = false;
            }
        }
        
        /// <summary>
        /// A style value counts only when it is unitless. Otherwise `NaN` tells `ComputeBounds` to
        /// use its default.
        /// </summary>
        protected virtual double Left {
            get {
                if (((this.Style.GetValue(VmlSchema.Left) != null) 
                            && (((UnitLength)(this.Style.GetValue(VmlSchema.Left))).Unit == LengthUnit.None))) {
                    return ((UnitLength)(this.Style.GetValue(VmlSchema.Left))).Value;
                }
                return System.Double.NaN;
            }
        }
        
        protected virtual double Top {
            get {
                if (((this.Style.GetValue(VmlSchema.Top) != null) 
                            && (((UnitLength)(this.Style.GetValue(VmlSchema.Top))).Unit == LengthUnit.None))) {
                    return ((UnitLength)(this.Style.GetValue(VmlSchema.Top))).Value;
                }
                return System.Double.NaN;
            }
        }
        
        protected virtual double Width {
            get {
                if (((this.Style.GetValue(VmlSchema.Width) != null) 
                            && ((((UnitLength)(this.Style.GetValue(VmlSchema.Width))).Unit == LengthUnit.None) 
                            && (this.ParentGroup.Default == false)))) {
                    return ((UnitLength)(this.Style.GetValue(VmlSchema.Width))).Value;
                }
                return System.Double.NaN;
            }
        }
        
        protected virtual double Height {
            get {
                if (((this.Style.GetValue(VmlSchema.Height) != null) 
                            && ((((UnitLength)(this.Style.GetValue(VmlSchema.Height))).Unit == LengthUnit.None) 
                            && (this.ParentGroup.Default == false)))) {
                    return ((UnitLength)(this.Style.GetValue(VmlSchema.Height))).Value;
                }
                return System.Double.NaN;
            }
        }
        
        public double Rotation {
            get => this.rotation;
            set => this.rotation = value;
        }
        
        /// <summary>
        /// Maps this shape's coordinate space to its place in the group. Missing left and top
        /// become 0; missing width and height become -1.
        /// </summary>
        protected AffineMatrix ComputeBounds() {
            double left = 0;
            double top = 0;
            double width = -1;
            double height = -1;
            if (!Double.IsNaN(this.Left)) {
                left = this.Left;
            }
            if (!Double.IsNaN(this.Top)) {
                top = this.Top;
            }
            if (!Double.IsNaN(this.Width)) {
                width = this.Width;
            }
            if (!Double.IsNaN(this.Height)) {
                height = this.Height;
            }
            // Source box: left is the negated x offset and top is the y offset, with right and
            // bottom worked out from extent and offset.
            Rectangle2 source = new Rectangle2(-this.Offset.GetXLength(), this.Offset.GetYLength(), (this.Extent.GetXLength() - this.Offset.GetXLength()), (this.Extent.GetYLength() + this.Offset.GetYLength()));
            // Target box from the style values, lifted by twice the group's y offset. For example,
            // left 10, top 20, width 100, height 50 and a group y offset of 5 give (10, 10, 110,
            // 60).
            Rectangle2 target = new Rectangle2(left, (top - (2.0 * this.ParentGroup.Offset.GetYLength())), (left + width), ((top + height) 
                            - (2.0 * this.ParentGroup.Offset.GetYLength())));
            // When either size is missing, the shape is mapped onto the group's own offset and
            // extent box instead. An explicit size of -1 is handled the same way.
            if (((width == -1) 
                        || (height == -1))) {
                return AffineMatrix.FromRectangles(source, new Rectangle2(this.ParentGroup.Offset.GetXLength(), this.ParentGroup.Offset.GetYLength(), (this.ParentGroup.Extent.GetXLength() + this.ParentGroup.Offset.GetXLength()), (this.ParentGroup.Extent.GetYLength() + this.ParentGroup.Offset.GetYLength())));
            }
            return AffineMatrix.FromRectangles(source, target);
        }
        
        /// <summary>
        /// Adds the attribute only when the element has none under that name, so whichever writer
        /// comes first keeps its value.
        /// </summary>
        private static void CopyAttribute(XmlTreeElement element, DictionaryEntry entry) {
            if ((element == null)) {
                throw new ArgumentNullException("element");
            }
            if ((element.Attributes[((QualifiedName)(entry.Key))] == null)) {
                element.AddAttribute(((QualifiedName)(entry.Key)), ((IXmlValue)(entry.Value)));
            }
        }
        
        public virtual void Render(ContentWriter writer) {
            // The shape transform is the parent group's transform multiplied by the bounds
            // mapping. It is rebuilt on every call.
            this.Transform = this.ParentGroup.Transform.Clone().Multiply(this.ComputeBounds());
            // `SaveState` and `RestoreState` pair up so the line style and fill set below apply
            // only to this shape's drawing. The shadow is drawn before those settings, and the
            // path only when its data is valid.
            writer.SaveState();
            this.shadow.Draw(writer);
            this.lineStyle.Context = this;
            this.lineStyle.ApplyLineStyle(writer);
            this.fill.Owner = this;
            this.fill.ApplyFill(writer);
            this.textPath.Draw(writer);
            this.path.Context = this;
            if (this.path.IsDataValid()) {
                this.path.Draw(writer);
            }
            this.textBox.Paint(writer);
            this.gradient.PaintImage(writer);
            writer.RestoreState();
        }
        
        /// <summary>
        /// Converts between a unit and unitless shape space. From unitless, `Ex` and `Pica` give 1,
        /// while `Percent` and `Ratio` go by way of `Ex`. To unitless, `Pica` scales by extent X
        /// over `baseWidth`, and absolute units convert to `Pica` first. For example, extent X 1000
        /// and `baseWidth` 200 make 1 Pica 5 units. Every other pair falls through to `UnitLength`.
        /// </summary>
        public double ConvertUnit(LengthUnit source, LengthUnit dest) {
            if ((source == LengthUnit.None)) {
                switch (dest) {
                    case LengthUnit.Ex:
                        return 1;
                    case LengthUnit.Percent:
                        return UnitLength.ConvertLength(LengthUnit.Ex, dest, null);
                    case LengthUnit.Ratio:
                        return UnitLength.ConvertLength(LengthUnit.Ex, dest, null);
                    case LengthUnit.Pica:
                        return 1;
                }
            }
            if ((dest == LengthUnit.None)) {
                switch (source) {
                    case LengthUnit.Ex:
                        return 1;
                    case LengthUnit.Percent:
                        return UnitLength.ConvertLength(source, LengthUnit.Ex, null);
                    case LengthUnit.Ratio:
                        return UnitLength.ConvertLength(source, LengthUnit.Ex, null);
                    case LengthUnit.Pica:
                        // Reads the `extent` field directly, not the inheriting `Extent` property.
                        return ((this.extent.X.GetLength(LengthUnit.None, this) / this.baseWidth) 
                                    * 1);
                    case LengthUnit.Pixel:
                        return (UnitLength.ConvertLength(source, LengthUnit.Pica, null) 
                                    * this.extent.X.GetLength(LengthUnit.None, this) 
                                    / this.baseWidth);
                    case LengthUnit.Point:
                        return (UnitLength.ConvertLength(source, LengthUnit.Pica, null) 
                                    * this.extent.X.GetLength(LengthUnit.None, this) 
                                    / this.baseWidth);
                    case LengthUnit.Inch:
                        return (UnitLength.ConvertLength(source, LengthUnit.Pica, null) 
                                    * this.extent.X.GetLength(LengthUnit.None, this) 
                                    / this.baseWidth);
                    case LengthUnit.Centimeter:
                        return (UnitLength.ConvertLength(source, LengthUnit.Pica, null) 
                                    * this.extent.X.GetLength(LengthUnit.None, this) 
                                    / this.baseWidth);
                    case LengthUnit.Millimeter:
                        return (UnitLength.ConvertLength(source, LengthUnit.Pica, null) 
                                    * this.extent.X.GetLength(LengthUnit.None, this) 
                                    / this.baseWidth);
                }
            }
            return UnitLength.ConvertLength(source, dest, null);
        }
        
        /// <summary>
        /// Delegates to `UnitLength` without a context, so this shape's scaling plays no part here.
        /// </summary>
        public double Calculate(LengthUnit left, LengthUnit right, ArithmeticOp operation, out LengthUnit dest) {
            return UnitLength.ConvertLength(left, right, operation, out dest, null);
        }
        
        /// <summary>
        /// Always returns null.
        /// </summary>
        public IXmlValue ResolveValue(IXmlValue[] values, Tag name) {
            return null;
        }
    }
}
