/*
 * Wraps a run of SVG character data as a text unit for the Unicode layout code, taking its font
 * size, anchor, direction and children from the owning SvgTextBase. The text comes either from the
 * reader's current node or from a given string; Measure turns the owner's state into a TextFormat,
 * and Direction reads and writes the owner's DirectionState.Origin, so the node itself keeps only
 * its text, font and index range. CloneOrCreateHandler exposes CloneOrCreate as a
 * BidiRunResolver.RunFactory delegate.
 */
namespace Dalronia.SVG {
    using System;
    using System.Collections;
    using System.Xml;
    using Dalronia.Unicode;
    internal class TextNode : Dalronia.Unicode.ITextUnit {
        private SvgTextBase owner;
        private SvgElement document;
        protected string cdataText;
        private Dalronia.Drawing.Fonts.IFont font;
        private int endIndex;
        private int startIndex;
        public TextNode(System.Xml.XmlReader reader, SvgTextBase owner, SvgElement document) {
            this.document = document;
            this.owner = owner;
            InitializeDefaults();
            // InitializeDefaults runs first, so cdataText starts as an empty string before
            // ReadString replaces it.
            ReadText(reader);
        }
        Dalronia.Unicode.ITextUnit Dalronia.Unicode.ITextUnit.Parent {
            get {
                return null;
            }
        }
        public TextNode(string text, SvgTextBase owner, SvgElement document) {
            this.document = document;
            this.owner = owner;
            InitializeDefaults();
            this.cdataText = text;
        }
        protected void ReadText(System.Xml.XmlReader reader) {
            // ReadString collects the text content at the reader's position and moves the reader
            // on past it.
            cdataText = reader.ReadString();
        }
        protected void InitializeDefaults() {
            cdataText = "";
        }
        public string CDATA {
            get {
                return cdataText;
            }
            set {
                cdataText = value;
            }
        }
        public override string ToString() {
            string result = "";
            result += "\nCDATA: ";
            result += CDATA;
            return result;
        }
        public TextNode Clone(BidiClass direction,System.Collections.ICollection children) {
            // MemberwiseClone is shallow: the clone shares owner and document, so setting its
            // Direction writes the owner's DirectionState.Origin and changes the direction the
            // original node reports as well.
            TextNode clone = MemberwiseClone() as TextNode;
            clone.Direction = direction;
            return clone;
        }
        protected static Dalronia.Unicode.ITextUnit CloneOrCreate(Dalronia.Unicode.ITextUnit unit,Dalronia.Unicode.BidiClass direction,System.Collections.ICollection children) {
            TextNode node = unit as TextNode;
            if (node != null) {
                return node.Clone(direction,children);
            }
            // A unit that is not a TextNode is not copied; a new SvgText built with null is
            // returned instead.
            return new SvgText(null);
        }
        /// <summary>
        /// Returns a fresh TextFormat of the given width built from the owner's font size and text
        /// anchor and this node's Font2; the anchor is remapped so that 0 becomes 1, 2 becomes 3,
        /// and 1 or any other value becomes 2.
        /// </summary>
        public Dalronia.Unicode.TextFormat Measure(Dalronia.Unicode.TextFormat format,double width) {
            Dalronia.Unicode.TextFormat result = new Dalronia.Unicode.TextFormat(width);
            result.Mode = 1;
            result.Renderer = owner.CreateTextRenderer();
            result.FontSize = owner.Font.Size.ToPoints();
            result.LineHeight = double.NaN;
            result.Alignment = 2;
            result.Font = Font2;
            switch (owner.DirectionState.TextAnchor.Value) {
                case 0:
                    result.TextAnchor = 1;
                    break;
                case 2:
                    result.TextAnchor = 3;
                    break;
                case 1:
                default:
                    result.TextAnchor = 2;
                    break;
            }
            result.Justify = false;
            result.WrapMode = 6;
            return result;
        }
        void Dalronia.Unicode.ITextUnit.Layout(Dalronia.Unicode.TextShaper shaper) {
        }
        public Dalronia.Drawing.Fonts.IFont Font2 {
            get {
                return font;
            }
            set {
                font = value;
            }
        }
        public int EndIndex {
            get {
                return endIndex;
            }
            set {
                endIndex = value;
            }
        }
        /// <summary>
        /// Returns 0 for every orientation and glyph.
        /// </summary>
        public byte HitTest(Dalronia.Core.Orientation orientation,Dalronia.Unicode.TextShaper.Glyph glyph) {
            return 0;
        }
        public int StartIndex {
            get {
                return startIndex;
            }
            set {
                startIndex = value;
            }
        }
        /// <summary>
        /// Contents and Children both return the owner's Children2 list, so every node of the same
        /// owner hands back the same list.
        /// </summary>
        public System.Collections.IList Contents {
            get {
                return owner.Children2;
            }
        }
        public System.Collections.IList Children {
            get {
                return owner.Children2;
            }
        }
        public Dalronia.Unicode.UnitKind Type {
            get {
                return Dalronia.Unicode.UnitKind.Text;
            }
        }
        public string Text {
            get {
                return cdataText;
            }
        }
        /// <summary>
        /// Reads right-to-left only when Origin is set and its value is 1; a null Origin reads as
        /// left-to-right. The setter turns every value other than RightToLeft into a new "ltr"
        /// attribute.
        /// </summary>
        public Dalronia.Unicode.BidiClass Direction {
            get {
                if (owner.DirectionState.Origin != null && owner.DirectionState.Origin.Value == 1) {
                    return BidiClass.RightToLeft;
                }
                return BidiClass.LeftToRight;
            }
            set {
                if (value == BidiClass.RightToLeft) {
                    owner.DirectionState.Origin = new DirectionAttribute(document,"rtl");
                    return;
                }
                owner.DirectionState.Origin = new DirectionAttribute(document,"ltr");
            }
        }
        /// <summary>
        /// Restores the baseline direction by making Origin the same object as Baseline, so later
        /// Direction reads follow Baseline's value.
        /// </summary>
        public void Reset2() {
            owner.DirectionState.Origin = owner.DirectionState.Baseline;
        }
        /// <summary>
        /// The explicit ITextUnit metrics are fixed: zero height, baseline and width, never empty,
        /// and no attribute table; Layout does nothing and Parent is null.
        /// </summary>
        int Dalronia.Unicode.ITextUnit.Height {
            get {
                return 0;
            }
        }
        int Dalronia.Unicode.ITextUnit.Baseline {
            get {
                return 0;
            }
        }
        int Dalronia.Unicode.ITextUnit.Width {
            get {
                return 0;
            }
        }
        bool Dalronia.Unicode.ITextUnit.IsEmpty {
            get {
                return false;
            }
        }
        System.Collections.Hashtable Dalronia.Unicode.ITextUnit.GetAttributes() {
            return null;
        }
        /// <summary>
        /// A static delegate over CloneOrCreate, created once with the class, for handing to
        /// BidiRunResolver as its RunFactory.
        /// </summary>
        public static Dalronia.Unicode.BidiRunResolver.RunFactory CloneOrCreateHandler = new Dalronia.Unicode.BidiRunResolver.RunFactory(CloneOrCreate);
    }
}
