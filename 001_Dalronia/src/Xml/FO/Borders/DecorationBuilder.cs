/*
 * Tracks underline, overline, strike and emphasis decorations across nested formatting elements as
 * four trees of DecorationSpan values. SetupTracks creates a root span per kind for an element;
 * BeginElement and SplitTracks push the current span onto that kind's stack and start a child
 * span, RecordSegments adds measured segments to whichever spans are active, and EndElement pops
 * back, attaching each closed span to its parent. The shared solid flag, read from the
 * score-spaces attribute, decides whether CollectRuns fills the gaps between child segments. The
 * Get*Runs methods then flatten each tree into a list of Span runs.
 */
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
namespace Dalronia.Xml.FO.Borders
{
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Dalronia.Core;
using Dalronia.Xml.FO;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Formatting.Elements;
    class DecorationBuilder
    {
        /// <summary>
        /// referenceSize converts padding inside DecorationSpan, and fontSize is the base passed to
        /// ComputeFontSize when line positions are compared.
        /// </summary>
        public DecorationBuilder(double referenceSize, double fontSize)
        {
            reference = referenceSize;
            baseFontSize = fontSize;
        }
        double reference;
        /// <summary>
        /// Reads score-spaces on the element itself, then on ancestors, with Type 0 counting as
        /// unset. After each miss it moves to the parent and keeps going only if that parent is not
        /// inline-level; an inline-level parent ends the search before its own attribute is read,
        /// and null is returned. The starting element must not be null.
        /// </summary>
        public static IAttributeValue FindDecorationAttribute(IXmlElement element)
        {
            IAttributeValue attribute = null;
            bool climb;
            climb = false;
            do
            {
                if (element.Attributes != null)
                    attribute = element.Attributes[XslFoSchema.ScoreSpacesAttribute];
                if (attribute != null
                    &&
                    attribute.Type == 0
                    )
                {
                    attribute = null;
                }
                if (attribute == null)
                {
                    element = element.Parent;
                    climb = false;
                    if (element != null
                        &&
                        (element as FoElement).IsInlineLevel == false
                        )
                    {
                        climb = true;
                    }
                }
            } while
                (
                attribute == null &&
                element != null &&
                climb != false
                );
            return attribute;
        }

        /// <summary>
        /// Climbs the same way as FindDecorationAttribute but for text-decoration; a value found
        /// that is not a CompositeExpression also comes back as null.
        /// </summary>
        public static CompositeExpression FindDecorationSet(IXmlElement element)
        {
            IAttributeValue attribute = null;
            bool climb;
            climb = false;
            do
            {
                if (element.Attributes != null)
                    attribute = element.Attributes[XslFoSchema.TextDecorationAttribute];
                if (attribute != null
                    &&
                    attribute.Type == 0
                    )
                {
                    attribute = null;
                }
                if (attribute == null)
                {
                    element = element.Parent;
                    climb = false;
                    if (element != null
                        &&
                        (element as FoElement).IsInlineLevel == false
                        )
                    {
                        climb = true;
                    }
                }
            } while
                (
                attribute == null &&
                element != null &&
                climb != false
                );
            return attribute as CompositeExpression;
        }

        /// <summary>
        /// Each getter flattens only the current span of one kind, so it gives the whole tree only
        /// once EndElement has popped back to the root; runs come out in visit order, not sorted by
        /// position.
        /// </summary>
        public ArrayList GetUnderlineRuns()
        {
            ArrayList list = new ArrayList();
            underlineSpan.CollectRuns(list);
            return list;
        }
        public ArrayList GetOverlineRuns()
        {
            ArrayList list = new ArrayList();
            overlineSpan.CollectRuns(list);
            return list;
        }
        public ArrayList GetStrikeRuns()
        {
            ArrayList list = new ArrayList();
            strikeSpan.CollectRuns(list);
            return list;
        }
        public ArrayList GetEmphasisRuns()
        {
            ArrayList list = new ArrayList();
            emphasisSpan.CollectRuns(list);
            return list;
        }
        double baseFontSize;

        DecorationSpan underlineSpan;
        DecorationSpan overlineSpan;
        DecorationSpan strikeSpan;
        DecorationSpan emphasisSpan;

        /// <summary>
        /// Whether gaps between segments are drawn; set by SetupTracks and BeginElement from
        /// score-spaces and restored by EndElement from the parent span.
        /// </summary>
        bool solid;
        /// <summary>
        /// One stack per kind holds the enclosing spans while a child span is open; EndElement pops
        /// them.
        /// </summary>
        Stack underlineStack = new Stack(), overlineStack = new Stack(), strikeStack = new Stack(), emphasisStack = new Stack();
        public void BeginElement(
            FoElement element,
            double start,
            FuzzyNumber startPadding,
            double end,
            FuzzyNumber endPadding,
            double offset,
            bool isolated,
            bool vertical
            )
        {
            // scoreChanged forces a new child span for underline, overline and strike below even
            // when the font position matches, so the changed solid value is tied to spans that
            // EndElement closes for this element.
            bool scoreChanged = false;
            IAttributeValue scoreAttribute = FindDecorationAttribute(element);
            // Type 1 makes gaps filled and 2 leaves them empty; any other type keeps the current
            // solid value.
            if (scoreAttribute != null)
            switch (scoreAttribute.Type)
            {
                case 1:
                    solid = true;
                    scoreChanged = true;
                    break;
                case 2:
                    solid = false;
                    scoreChanged = true;
                    break;
            }
            CompositeExpression decorations;
            decorations = FindDecorationSet(element);
            // Items are applied in order. Type 1 switches off every active kind by pushing it and
            // opening an inactive span; 2 and 4 always open an active underline or overline; 6 and
            // 8 open an active strike or emphasis only if it is not already active; 3, 5, 7 and 9
            // open an inactive span for their kind only if it is active. Every new span is owned
            // by element, so EndElement closes it.
            if (decorations != null)
            foreach (IAttributeValue item in decorations.Items)
            {
                if (item != null)
                switch (item.Type)
                {
                    case 1:
                        if (underlineSpan.Active)
                        {
                            underlineStack.Push(underlineSpan);
                            underlineSpan = new DecorationSpan(start, startPadding, end, endPadding, reference, false, element, solid, offset, isolated);
                        }
                        if (overlineSpan.Active)
                        {
                            overlineStack.Push(overlineSpan);
                            overlineSpan = new DecorationSpan(start, startPadding, end, endPadding, reference, false, element, solid, offset, isolated);
                        }
                        if (strikeSpan.Active)
                        {
                            strikeStack.Push(strikeSpan);
                            strikeSpan = new DecorationSpan(start, startPadding, end, endPadding, reference, false, element, solid, offset, isolated);
                        }
                        if (emphasisSpan.Active)
                        {
                            emphasisStack.Push(emphasisSpan);
                            emphasisSpan = new DecorationSpan(start, startPadding, end, endPadding, reference, false, element, solid, offset, isolated);

                        }
                        break;
                    case 2:
                        underlineStack.Push(underlineSpan);
                        underlineSpan = new DecorationSpan(start, startPadding, end, endPadding, reference, true, element, solid, offset, isolated);
                        break;
                    case 3:
                        if (underlineSpan.Active)
                        {
                            underlineStack.Push(underlineSpan);
                            underlineSpan = new DecorationSpan(start, startPadding, end, endPadding, reference, false, element, solid, offset, isolated);
                        }
                        break;
                    case 4:
                        overlineStack.Push(overlineSpan);
                        overlineSpan = new DecorationSpan(start, startPadding, end, endPadding, reference, true, element, solid, offset, isolated);
                        break;
                    case 5:
                        if (overlineSpan.Active)
                        {
                            overlineStack.Push(overlineSpan);
                            overlineSpan = new DecorationSpan(start, startPadding, end, endPadding, reference, false, element, solid, offset, isolated);
                        }
                        break;
                    case 6:
                        if (!strikeSpan.Active)
                        {
                            strikeStack.Push(strikeSpan);
                            strikeSpan = new DecorationSpan(start, startPadding, end, endPadding, reference, true, element, solid, offset, isolated);
                        }
                        break;
                    case 7:
                        if (strikeSpan.Active)
                        {
                            strikeStack.Push(strikeSpan);
                            strikeSpan = new DecorationSpan(start, startPadding, end, endPadding, reference, false, element, solid, offset, isolated);
                        }
                        break;
                    case 8:
                        if (!emphasisSpan.Active)
                        {
                            emphasisStack.Push(emphasisSpan);
                            emphasisSpan = new DecorationSpan(start, startPadding, end, endPadding, reference, true, element, solid, offset, isolated);
                        }
                        break;
                    case 9:
                        if (emphasisSpan.Active)
                        {
                            emphasisStack.Push(emphasisSpan);
                            emphasisSpan = new DecorationSpan(start, startPadding, end, endPadding, reference, false, element, solid, offset, isolated);
                        }
                        break;
                }
            }
            // Skipped when an item above already opened an underline span for this element.
            // Otherwise a new span carries the current Active state when solid changed or when
            // this element's scaled font bottom plus offset does not reach the current underline
            // position. Because the test is a negated >=, a NaN position also opens a span.
            // Example: bottom -0.2 at size 10 with offset 0 gives -2, which is below a position of
            // -1.5, so a new span starts.
            if (underlineSpan.Owner != element)
            {
                if 
                    (
                        scoreChanged ||
                        (
                            element.Font2 != null
                            &&
                            underlineSpan.Active
                            &&
                            !(element.Font2.Metrics.GetBottom(vertical) * element.ComputeFontSize(baseFontSize) + offset >= underlineSpan.ComputeUnderlinePosition(baseFontSize, vertical))
                        )
                    )
                {
                    underlineStack.Push(underlineSpan);
                    // underlineSpan.Active is read from the old span before the assignment, so the
                    // child inherits the parent's on or off state.
                    underlineSpan = new DecorationSpan(start, startPadding, end, endPadding, reference, underlineSpan.Active, element, solid, offset, isolated);
                }
            }
            // Same rule with the font top: a span opens when the element's scaled top exceeds the
            // current overline position or the comparison involves NaN.
            if (overlineSpan.Owner != element)
            {
                if
                    (
                        scoreChanged ||
                        (
                            element.Font2 != null
                            &&
                            overlineSpan.Active
                            &&
                            !(element.Font2.Metrics.GetTop(vertical) * element.ComputeFontSize(baseFontSize) + offset <= overlineSpan.ComputeOverlinePosition(baseFontSize, vertical))
                        )
                    )
                {
                    overlineStack.Push(overlineSpan);
                    overlineSpan = new DecorationSpan(start, startPadding, end, endPadding, reference, overlineSpan.Active, element, solid, offset, isolated);
                }
            }
            // Strike needs an exact match: any difference between this element's scaled baseline
            // plus offset and the current strike position, or a NaN, opens a new span. Emphasis
            // gets no such check.
            if (strikeSpan.Owner != element)
            {
                if 
                    (
                        scoreChanged || 
                        (
                            element.Font2 != null
                            &&
                            strikeSpan.Active
                            &&
                            element.Font2.Metrics.GetBaseline(vertical) * element.ComputeFontSize(baseFontSize) + offset != strikeSpan.ComputeStrikePosition(baseFontSize, vertical)
                        )
                    )
                {
                    strikeStack.Push(strikeSpan);
                    strikeSpan = new DecorationSpan(start, startPadding, end, endPadding, reference, strikeSpan.Active, element, solid, offset, isolated);
                }
            }
        }
        /// <summary>
        /// Replaces the four current spans with roots owned by element; solid is true unless
        /// score-spaces gives type 2.
        /// </summary>
        public void SetupTracks(FoElement element, double start, double end, double offset, bool vertical)
        {
            solid = true;
            IAttributeValue scoreAttribute = FindDecorationAttribute(element);
            if (scoreAttribute != null)
                switch (scoreAttribute.Type)
                {
                    case 1:
                        solid = true;
                        break;
                    case 2:
                        solid = false;
                        break;
                }

            bool hasUnderline, hasOverline, hasStrike, hasEmphasis;
            hasUnderline = false;
            hasOverline = false;
            hasStrike = false;
            hasEmphasis = false;
            CompositeExpression decorations;
            decorations = FindDecorationSet(element);
            // Flags follow item order, so later items win and type 1 clears all four; items 2 then
            // 1 leave nothing on, while 1 then 2 leave only underline.
            if (decorations != null)
            foreach (IAttributeValue item in decorations.Items)
            {
                if (item != null)
                switch (item.Type)
                {
                    case 1:
                        hasUnderline = false;
                        hasOverline = false;
                        hasStrike = false;
                        hasEmphasis = false;
                        break;
                    case 2:
                        hasUnderline = true;
                        break;
                    case 3:
                        hasUnderline = false;
                        break;
                    case 4:
                        hasOverline = true;
                        break;
                    case 5:
                        hasOverline = false;
                        break;
                    case 6:
                        hasStrike = true;
                        break;
                    case 7:
                        hasStrike = false;
                        break;
                    case 8:
                        hasEmphasis = true;
                        break;
                    case 9:
                        hasEmphasis = false;
                        break;
                }
            }
            // Roots use no padding and isolated false, so they are Inherited and CollectRuns never
            // treats them as leaves; a root is active only if its flag is set.
            underlineSpan = new DecorationSpan(start, FuzzyNumber.None, end, FuzzyNumber.None, reference, hasUnderline, element, solid, offset, false);
            overlineSpan = new DecorationSpan(start, FuzzyNumber.None, end, FuzzyNumber.None, reference, hasOverline, element, solid, offset, false);
            strikeSpan = new DecorationSpan(start, FuzzyNumber.None, end, FuzzyNumber.None, reference, hasStrike, element, solid, offset, false);
            emphasisSpan = new DecorationSpan(start, FuzzyNumber.None, end, FuzzyNumber.None, reference, hasEmphasis, element, solid, offset, false);
        }
        /// <summary>
        /// Adds a leaf segment with the span's own offset to each active kind's current span;
        /// inactive kinds get nothing, so text under a switched-off span produces no runs for that
        /// kind.
        /// </summary>
        public void RecordSegments(double start, double end)
        {
            if (underlineSpan.Active)
                underlineSpan.Children.Add(new DecorationSpan(start, end, underlineSpan.Offset));
            if (overlineSpan.Active)
                overlineSpan.Children.Add(new DecorationSpan(start, end, overlineSpan.Offset));
            if (strikeSpan.Active)
                strikeSpan.Children.Add(new DecorationSpan(start, end, strikeSpan.Offset));
            if (emphasisSpan.Active)
                emphasisSpan.Children.Add(new DecorationSpan(start, end, emphasisSpan.Offset));
        }

        /// <summary>
        /// For each kind, every span owned by element is closed: it is added as a child of the span
        /// beneath it on the stack, which becomes current again. The loop is needed because one
        /// BeginElement call can push several spans of the same kind for the same element. When the
        /// stack is empty the span stays current. solid is restored from each popped span, so the
        /// last kind popped decides it.
        /// </summary>
        public void EndElement(FoElement element)
        {
            while (underlineSpan.Owner == element)
            {
                if (underlineStack.Count > 0)
                {
                    DecorationSpan closed = underlineSpan;
                    underlineSpan = (DecorationSpan)underlineStack.Pop();
                    underlineSpan.Children.Add(closed);
                    solid = underlineSpan.Solid;
                }
                else
                {
                    break;
                }
            }
            while (overlineSpan.Owner == element)
            {
                if (overlineStack.Count > 0)
                {
                    DecorationSpan closed = overlineSpan;
                    overlineSpan = (DecorationSpan)overlineStack.Pop();
                    overlineSpan.Children.Add(closed);
                    solid = overlineSpan.Solid;
                }
                else
                {
                    break;
                }
            }
            while (strikeSpan.Owner == element)
            {
                if (strikeStack.Count > 0)
                {
                    DecorationSpan closed = strikeSpan;
                    strikeSpan = (DecorationSpan)strikeStack.Pop();
                    strikeSpan.Children.Add(closed);
                    solid = strikeSpan.Solid;
                }
                else
                {
                    break;
                }
            }
            while (emphasisSpan.Owner == element)
            {
                if (emphasisStack.Count > 0)
                {
                    DecorationSpan closed = emphasisSpan;
                    emphasisSpan = (DecorationSpan)emphasisStack.Pop();
                    emphasisSpan.Children.Add(closed);
                    solid = emphasisSpan.Solid;
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Opens an inactive span owned by element for each active kind, cutting the decoration
        /// over this range with offset 0 and isolated false; EndElement for element brings back the
        /// active parent.
        /// </summary>
        public void SplitTracks(
            FoElement element,
            double start,
            FuzzyNumber startPadding,
            double end,
            FuzzyNumber endPadding
            )
        {
            if (underlineSpan.Active)
            {
                underlineStack.Push(underlineSpan);
                underlineSpan = new DecorationSpan(start, startPadding, end, endPadding, reference, false, element, solid, 0, false);
            }
            if (overlineSpan.Active)
            {
                overlineStack.Push(overlineSpan);
                overlineSpan = new DecorationSpan(start, startPadding, end, endPadding, reference, false, element, solid, 0, false);
            }
            if (strikeSpan.Active)
            {
                strikeStack.Push(strikeSpan);
                strikeSpan = new DecorationSpan(start, startPadding, end, endPadding, reference, false, element, solid, 0, false);
            }
            if (emphasisSpan.Active)
            {
                emphasisStack.Push(emphasisSpan);
                emphasisSpan = new DecorationSpan(start, startPadding, end, endPadding, reference, false, element, solid, 0, false);

            }
        }
        /// <summary>
        /// Value type: assignments and stack pushes copy it, but Children is an ArrayList
        /// reference, so all copies share one child list and a popped copy still holds every child
        /// added before the push.
        /// </summary>
        public struct DecorationSpan
        {
            /// <summary>
            /// Padding widens the span only when IsUnbounded. Those changes go to the local start
            /// and end before Start and End are stored, so the stored edges include padding.
            /// </summary>
            public DecorationSpan(double start, FuzzyNumber startPadding, double end, FuzzyNumber endPadding, double referenceSize, bool active, FoElement owner, bool solid, double offset, bool isolated)
            {
                Inherited = !isolated;
                if (startPadding.IsUnbounded)
                {
                    // For example, start 10 with unbounded padding that converts to 2 against
                    // referenceSize gives Start 8; end 50 with the same padding gives End 52.
                    start -= startPadding.ToDouble(referenceSize);
                }
                Start = start;
                if (endPadding.IsUnbounded)
                {
                    end += endPadding.ToDouble(referenceSize);
                }
                End = end;
                Active = active;
                Owner = owner;
                Children = new ArrayList();
                Solid = solid;
                Inherited = !isolated;
                Offset = offset;
            }

            /// <summary>
            /// Builds a segment for RecordSegments: active, with no children and not Inherited, so
            /// CollectRuns emits exactly its Start to End range.
            /// </summary>
            public DecorationSpan(double start, double end, double offset)
            {
                Start = start;
                End = end;
                Active = true;
                Owner = null;
                Children = null;
                Solid = false;
                Inherited = false;
                Offset = offset;
            }

            public bool Active;
            public double Offset;
            public double Start;
            public double End;
            public FoElement Owner;
            public ArrayList Children;
            public bool Solid;
            /// <summary>
            /// True for spans made with isolated false; such a span is never a leaf, so with no
            /// children it emits its whole range only when Solid and Active.
            /// </summary>
            public bool Inherited;

            /// <summary>
            /// Offset plus the owner's scaled font bottom; NaN when there is no owner or font,
            /// which makes each BeginElement comparison open a new span.
            /// </summary>
            public double ComputeUnderlinePosition(double fontSize, bool vertical)
            {
                if (Owner != null && Owner.Font2 != null)
                    return Offset + Owner.Font2.Metrics.GetBottom(vertical) * Owner.ComputeFontSize(fontSize);
                else
                    return Double.NaN;
            }
            public double ComputeOverlinePosition(double fontSize, bool vertical)
            {
                if (Owner != null && Owner.Font2 != null)
                    return Offset + Owner.Font2.Metrics.GetTop(vertical) * Owner.ComputeFontSize(fontSize);
                else
                    return Double.NaN;
            }
            public double ComputeStrikePosition(double fontSize, bool vertical)
            {
                if (Owner != null && Owner.Font2 != null)
                    return Offset + Owner.Font2.Metrics.GetBaseline(vertical) * Owner.ComputeFontSize(fontSize);
                else
                    return Double.NaN;
            }

            /// <summary>
            /// Leaf spans emit their own range if active. Otherwise children are visited in order,
            /// and when this span is Solid and Active the gaps between consecutive children and
            /// between its edges and the children's covered extent are added too. Example: span
            /// 0..100 with segments 10..30 and 40..60 emits 10..30, 30..40, 40..60, 0..10 and
            /// 60..100. Children of an inactive span are still visited, so active nested spans
            /// still emit.
            /// </summary>
            public void CollectRuns(ArrayList runs)
            {
                bool leaf = !Inherited && (Children == null || Children.Count == 0);
                if (leaf)
                {
                    if (Active)
                        runs.Add(new Span(Start, End, Offset, Owner));
                }
                else if (Children != null && Children.Count > 0)
                {
                    DecorationSpan previous = (DecorationSpan)Children[0];
                    previous.CollectRuns(runs);
                    double coveredStart = previous.Start;
                    double coveredEnd = previous.End;
                    for (int i = 1; i < Children.Count; i++)
                    {
                        DecorationSpan current = (DecorationSpan)Children[i];
                        if (Solid && Active)
                        {
                            if (current.Start > previous.End)
                            {
                                runs.Add(new Span(previous.End, current.Start, Offset, Owner));
                                coveredEnd = current.End;
                            }
                            else if (current.End < previous.Start)
                            {
                                // Handles a child lying wholly before the previous one, filling
                                // from its end to the previous start.
                                runs.Add(new Span(current.End, previous.Start, Offset, Owner));
                                coveredStart = current.Start;
                            }
                            coveredStart = Math.Min(coveredStart, current.Start);
                            coveredEnd = Math.Max(coveredEnd, current.End);
                        }
                        current.CollectRuns(runs);
                        previous = current;
                    }
                    if (Solid && Active)
                    {
                        if (coveredStart > Start)
                        {
                            runs.Add(new Span(Start, coveredStart, Offset, Owner));
                        }
                        if (coveredEnd < End)
                        {
                            runs.Add(new Span(coveredEnd, End, Offset, Owner));
                        }
                    }
                }
                else
                {
                    // An Inherited span with no segments covers its whole range only when gaps are
                    // filled.
                    if (Solid && Active)
                        runs.Add(new Span(Start, End, Offset, Owner));
                }
            }
        }
        public bool IsIdle
        {
            get
            {
                // True when no kind is active in its current span.
                return !(underlineSpan.Active || overlineSpan.Active || strikeSpan.Active || emphasisSpan.Active);
            }
        }

        public bool IsSolid
        {
            get { return solid; }
        }
        
    }
}
