/*
 * Holds a formatting element's tag, margins, side flags, optional user data, optional child set
 * and direction mode. Transform derives the space available to the element from its parent's
 * space, one border side at a time. Copies made by Clone keep the tag, flags, mode and user-data
 * reference and take margins through their own Clone. The child set is not copied, so Children on
 * a copy is null until it is assigned or CreateChildren is called.
 */
using Dalronia.Collections;
using Dalronia.Core.Codes;

namespace Dalronia.Formatting.Contents {
	using FillMode2 = Dalronia.Edges;
	using LayoutContent = Dalronia.Formatting.EdgeValues;
	using GridContext = Dalronia.Formatting.Layout.Direction;
	using BorderSides = Dalronia.SideHelper;
	using BorderSide = Dalronia.Side;
	using FieldMarker = Dalronia.CodeMarkers.TrackedAttribute;
	using Children = Dalronia.CodeMarkers.UntrackedAttribute;
    public class FormatContent : ICloneable<FormatContent>, System.ICloneable {
        //-------------------------
        //  Поля
        //-------------------------

        [FieldMarker]
        private readonly Tag tag;

        [FieldMarker]
        private readonly LayoutContent margins;

        private readonly FillMode2 flags;

        private object userData;

        [Children]
        private Set<FormatContent> originalContents;

        private GridContext mode = GridContext.Default;

        //-------------------------
        //  Конструкторы
        //-------------------------

        #region .Ctor

        internal FormatContent([FieldMarker] Tag tag, [FieldMarker] LayoutContent margins, FillMode2 flags) {
            this.tag = tag;
            this.margins = margins;
            this.flags = flags;
        }

        protected FormatContent(FormatContent element) {
            tag = element.tag;
            flags = element.flags;
            margins = element.margins.Clone();
            mode = element.mode;
            userData = element.userData;
        }

        #endregion

        //-------------------------
        //  Методы
        //-------------------------

        public LayoutContent Transform(LayoutContent parentAvailable) {
            // Every write goes to result, while the matched branch reads the opposite side from
            // parentAvailable, so the order of BorderSides.All does not change that branch.
            LayoutContent result = parentAvailable.Clone();

            foreach (BorderSide each in BorderSides.All) {
                // The flags must equal the side's value with its low four bits inverted. A side
                // valued 1 matches flags 14 (1 ^ 15).
                if (((int) each ^ 15) == (int) flags) {
                    // Example: margin 2 and opposite parent value 5 give -2 - 5 = -7.
                    result[each] = -margins[each]-parentAvailable[BorderSides.Opposite(each)];
                } else {
                    // Example: parent value 10 with margin 2 gives 8.
                    result[each] = result[each] - margins[each];
                }
            }

            return result;
        }

        //-------------------------
        //  Свойства
        //-------------------------
 
        public object UserData  {
            get => userData;
            set => userData = value;
        }

        [FieldMarker]
        public Tag Name => tag;

        [FieldMarker] 
        public LayoutContent Coefficients => margins;

        internal FillMode2 Kind => flags;

        //-------------------------
        //  Другие методы и свойства
        //-------------------------

        public void CreateChildren() {
            // Any existing set is replaced by an empty one.
            originalContents = new Set<FormatContent>();
        }

        [Children]
        public Set<FormatContent> Children {
            get { return originalContents; }
            set => originalContents = value;
        }

        public GridContext Mode {
            get => mode;
            set => mode = value;
        }

        /// <summary>
        /// The untyped interface method delegates to the typed Clone, so both return the same kind
        /// of copy.
        /// </summary>
        object System.ICloneable.Clone() {
            return Clone();
        }

        public FormatContent Clone() {
            return new FormatContent(this);
        }
    }
}
