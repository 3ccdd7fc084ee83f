/*
 * Holds one resolved set of style values (image, spacing, edges, four length attributes,
 * alignment, clip, overflow and an enabled flag) and compares them by value across all twelve
 * fields. The nested Builder derives from StyleState so it can write those fields directly: it
 * starts as a copy of a reference state, then takes per-field updates, each tagged with a
 * priority. An update lands only when its priority is at least the highest one already accepted
 * for that field. Reset returns the builder to the reference values, and Create snapshots the
 * current values into a separate plain StyleState.
 */
using System;

using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css
{
    /// <summary>
    /// Outside the Builder subclass, fields change only through the internal Set method. Any new
    /// field must be added to Set, GetHashCode and Equals, and, in the Builder, given a priority
    /// that Reset clears.
    /// </summary>
    internal class StyleState : IEquatable<StyleState>
    { // class
        private String image;
        private IXmlNode spacing;
        private Edge leftEdge;
        private Edge rightEdge;
        private Dalronia.Xml.Attributes.LengthAttribute leftAttribute;
        private Dalronia.Xml.Attributes.LengthAttribute rightAttribute;
        private Alignment2 alignment;
        private ClipMode clip;
        private Region2 overflow;
        private Dalronia.Xml.Attributes.LengthAttribute topAttribute;
        private Dalronia.Xml.Attributes.LengthAttribute bottomAttribute;
        private bool isEnabled;

        /// <summary>
        /// A null copyFrom leaves every field at its default (null references, false, zero-valued
        /// enums), because Set returns before touching anything.
        /// </summary>
        internal StyleState(StyleState copyFrom)
        {
            Set(copyFrom);
        }

        /// <summary>
        /// Copies field by field. Reference-typed fields such as image, spacing and the length
        /// attributes end up pointing at the same objects as copyFrom; they are not cloned. A null
        /// copyFrom is ignored, so the current values stay as they are.
        /// </summary>
        internal void Set(StyleState copyFrom)
        { // Set
            if (copyFrom == null)
                return;
            spacing = copyFrom.spacing;
            image = copyFrom.image;
            leftEdge = copyFrom.leftEdge;
            rightEdge = copyFrom.rightEdge;
            leftAttribute = copyFrom.leftAttribute;
            rightAttribute = copyFrom.rightAttribute;
            alignment = copyFrom.alignment;
            clip = copyFrom.clip;
            overflow = copyFrom.overflow;
            topAttribute = copyFrom.topAttribute;
            bottomAttribute = copyFrom.bottomAttribute;
            isEnabled = copyFrom.isEnabled;
        } // Set
        public String Image
        { // Image
            get
            { // get
                return image;
            } // get
        } // Image
        public IXmlNode Spacing
        { // Spacing
            get
            { // get
                return spacing;
            } // get
        } // Spacing
        public Edge LeftEdge
        { // LeftEdge
            get
            { // get
                return leftEdge;
            } // get
        } // LeftEdge
        public Edge RightEdge
        { // RightEdge
            get
            { // get
                return rightEdge;
            } // get
        } // RightEdge
        public Dalronia.Xml.Attributes.LengthAttribute LeftAttribute
        { // LeftAttribute
            get
            { // get
                return leftAttribute;
            } // get
        } // LeftAttribute
        public Dalronia.Xml.Attributes.LengthAttribute RightAttribute
        { // RightAttribute
            get
            { // get
                return rightAttribute;
            } // get
        } // RightAttribute
        public Alignment2 Alignment
        { // Alignment
            get
            { // get
                return alignment;
            } // get
        } // Alignment
        public ClipMode Clip
        { // Clip
            get
            { // get
                return clip;
            } // get
        } // Clip
        public Region2 Overflow
        { // Overflow
            get
            { // get
                return overflow;
            } // get
        } // Overflow
        public Dalronia.Xml.Attributes.LengthAttribute TopAttribute
        { // TopAttribute
            get
            { // get
                return topAttribute;
            } // get
        } // TopAttribute
        public Dalronia.Xml.Attributes.LengthAttribute BottomAttribute
        { // BottomAttribute
            get
            { // get
                return bottomAttribute;
            } // get
        } // BottomAttribute
        public bool IsEnabled
        { // IsEnabled
            get
            { // get
                return isEnabled;
            } // get
        } // IsEnabled


        public override bool Equals(Object other)
        { // Equals
            return this.Equals(other as StyleState);
        } // Equals

        /// <summary>
        /// Folds the fields in the same order Equals checks them, multiplying the running value by
        /// 359 before adding each field's hash. With only two fields hashing to 2 and 5, the result
        /// would be 359 * 2 + 5 = 723. Reference-typed fields go through Utils.GetHashCode, while
        /// the others call GetHashCode directly.
        /// </summary>
        public override int GetHashCode()
        { // GetHashCode
            int hashCode = Utils.GetHashCode(image);
            hashCode = 359 * hashCode + Utils.GetHashCode(spacing);
            hashCode = 359 * hashCode + leftEdge.GetHashCode();
            hashCode = 359 * hashCode + rightEdge.GetHashCode();
            hashCode = 359 * hashCode + Utils.GetHashCode(leftAttribute);
            hashCode = 359 * hashCode + Utils.GetHashCode(rightAttribute);
            hashCode = 359 * hashCode + alignment.GetHashCode();
            hashCode = 359 * hashCode + clip.GetHashCode();
            hashCode = 359 * hashCode + overflow.GetHashCode();
            hashCode = 359 * hashCode + Utils.GetHashCode(topAttribute);
            hashCode = 359 * hashCode + Utils.GetHashCode(bottomAttribute);
            hashCode = 359 * hashCode + isEnabled.GetHashCode();
            return hashCode;
        } // GetHashCode

        /// <summary>
        /// Checks the fields one by one and stops at the first difference. It must stay consistent
        /// with GetHashCode: two states that compare equal here have to produce the same hash.
        /// </summary>
        public bool Equals(StyleState other)
        { // Equals
            if (null == (object)other)
                return false;

            // String operators compare content, so two separately built strings with the same
            // characters count as equal.
            if(image != other.image)
                return false;
            // Object.Equals treats two null spacings as equal and otherwise defers to the node's
            // own Equals.
            if(!Object.Equals(spacing, other.spacing))
                return false;
            if(leftEdge != other.leftEdge)
                return false;
            if(rightEdge != other.rightEdge)
                return false;

            // The length attributes are compared as IAttribute through Utils.Equals rather than by
            // reference, so equality depends on how those attribute types define Equals.
            if(!Utils.Equals<IAttribute>(leftAttribute, other.leftAttribute))
                return false;
            if(!Utils.Equals<IAttribute>(rightAttribute, other.rightAttribute))
                return false;
            if(alignment != other.alignment)
                return false;
            if(clip != other.clip)
                return false;
            if(overflow != other.overflow)
                return false;
            if(!Utils.Equals<IAttribute>(topAttribute, other.topAttribute))
                return false;
            if(!Utils.Equals<IAttribute>(bottomAttribute, other.bottomAttribute))
                return false;
            if(isEnabled != other.isEnabled)
                return false;

            return true;
        } // Equals


        /// <summary>
        /// Every priority field starts at 0, so the first update with priority 0 or higher always
        /// applies, while a negative priority can never replace a value copied from the reference
        /// state. Example: SetClip(a, 2) then SetClip(b, 1) keeps a, and a later SetClip(c, 2)
        /// replaces a because equal priorities also win.
        /// </summary>
        public class Builder : StyleState
        { // class Builder

            private Set<StyleState> set;
            /// <summary>
            /// Keeps the reference object itself, not a copy, so Reset restores whatever values
            /// that object holds when Reset runs. If it is null, Reset zeroes the priorities but
            /// leaves the current field values in place.
            /// </summary>
            private readonly StyleState original;
            internal int imagePriority;
            internal int spacingPriority;
            internal int leftEdgePriority;
            internal int rightEdgePriority;
            internal int leftAttributePriority;
            internal int rightAttributePriority;
            internal int alignmentPriority;
            internal int clipPriority;
            internal int overflowPriority;
            internal int topAttributePriority;
            internal int bottomAttributePriority;
            private int enabledPriority;

            public Builder(StyleState refItem, Set<StyleState> set)
                :base(refItem)
            { // Builder
                original = refItem;
                this.set = set;
            } // Builder

            /// <summary>
            /// This method and every setter below follow the same rule: compare against that
            /// field's stored priority, and on success store both the value and the priority. Each
            /// field is tracked on its own, so a high priority on one field has no effect on the
            /// others.
            /// </summary>
            public void SetImage(String image, int priority)
            { // SetImage
                if (priority >= imagePriority)
                { // if
                    this.image = image;
                    imagePriority = priority;
                } // if
            } // SetImage
            public void SetSpacing(IXmlNode value, int priority)
            { // SetSpacing
                if (priority >= spacingPriority)
                { // if
                    spacing = value;
                    spacingPriority = priority;
                } // if
            } // SetSpacing
            public void SetLeftEdge(Edge leftEdge, int priority)
            { // SetLeftEdge
                if (priority >= leftEdgePriority)
                { // if
                    this.leftEdge = leftEdge;
                    leftEdgePriority = priority;
                } // if
            } // SetLeftEdge
            public void SetRightEdge(Edge rightEdge, int priority)
            { // SetRightEdge
                if (priority >= rightEdgePriority)
                { // if
                    this.rightEdge = rightEdge;
                    rightEdgePriority = priority;
                } // if
            } // SetRightEdge
            /// <summary>
            /// The two edges are checked separately against their own priorities, so the call may
            /// update only one of them.
            /// </summary>
            public void SetEdges(Edge leftEdge, Edge rightEdge, int priority)
            { // SetEdges
                SetLeftEdge(leftEdge, priority);
                SetRightEdge(rightEdge, priority);
            } // SetEdges
            public void SetLeftAttribute(Dalronia.Xml.Attributes.LengthAttribute leftAttribute, int priority)
            { // SetLeftAttribute
                if (priority >= leftAttributePriority)
                { // if
                    this.leftAttribute = leftAttribute;
                    leftAttributePriority = priority;
                } // if
            } // SetLeftAttribute
            public void SetRightAttribute(Dalronia.Xml.Attributes.LengthAttribute rightAttribute, int priority)
            { // SetRightAttribute
                if (priority >= rightAttributePriority)
                { // if
                    this.rightAttribute = rightAttribute;
                    rightAttributePriority = priority;
                } // if
            } // SetRightAttribute
            public void SetAlignment(Alignment2 alignment, int priority)
            { // SetAlignment
                if(priority >= alignmentPriority)
                { // if
                    this.alignment = alignment;
                    alignmentPriority = priority;
                } // if
            } // SetAlignment
            public void SetClip(ClipMode clip, int priority)
            { // SetClip
                if (priority >= clipPriority)
                { // if
                    this.clip = clip;
                    clipPriority = priority;
                } // if
            } // SetClip
            public void SetOverflow(Region2 overflow, int priority)
            { // SetOverflow
                if (priority >= overflowPriority)
                { // if
                    this.overflow = overflow;
                    overflowPriority = priority;
                } // if
            } // SetOverflow
            public void SetTopAttribute(Dalronia.Xml.Attributes.LengthAttribute topAttribute, int priority)
            { // SetTopAttribute
                if (priority >= topAttributePriority)
                { // if
                    this.topAttribute = topAttribute;
                    topAttributePriority = priority;
                } // if
            } // SetTopAttribute
            public void SetBottomAttribute(Dalronia.Xml.Attributes.LengthAttribute bottomAttribute, int priority)
            { // SetBottomAttribute
                if (priority >= bottomAttributePriority)
                { // if
                    this.bottomAttribute = bottomAttribute;
                    bottomAttributePriority = priority;
                } // if
            } // SetBottomAttribute
            public void SetEnabled(bool isEnabled, int priority)
            { // SetEnabled
                if (priority >= enabledPriority)
                { // if
                    this.isEnabled = isEnabled;
                    enabledPriority = priority;
                } // if
            } // SetEnabled

            /// <summary>
            /// Restores the reference values first, then clears all twelve priorities to 0, so the
            /// next updates compete as if the builder were new.
            /// </summary>
            public void Reset()
            { // Reset
                Set(original);
                imagePriority = 0;
                spacingPriority = 0;
                leftEdgePriority = 0;
                rightEdgePriority = 0;
                leftAttributePriority = 0;
                rightAttributePriority = 0;
                alignmentPriority = 0;
                clipPriority = 0;
                overflowPriority = 0;
                topAttributePriority = 0;
                bottomAttributePriority = 0;
                enabledPriority = 0;
            } // Reset

            /// <summary>
            /// Returns a separate StyleState built through the copy constructor, so later setter
            /// calls or a Reset on this builder do not change the returned state. Priorities are
            /// not carried over; the result holds only the values.
            /// </summary>
            internal StyleState Create()
            { // Create
                StyleState copyFrom = new StyleState(this);
                return copyFrom;
            } // Create
        } // class Builder
    } // class
} // namespace Dalronia.Xml.Css
