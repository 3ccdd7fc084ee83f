/*
 * Collects an XML element's margin and spacing attributes into per-side accumulators and turns
 * them into a map of Margin objects; a LengthSpec test of whether a length needs layout sits
 * alongside. MarginParser.Parse walks the element's attributes and sends each, by attribute id, to
 * one Apply method with a target side and a priority. That method resolves the value to points and
 * pushes it into that side's MarginAccumulator, or hands it to the AttributeNode evaluator when it
 * cannot be stored. The element and evaluator live in fields only during the attribute loop, so
 * the Apply methods depend on running inside Parse. Accumulators are never reset here, so each
 * parse builds on what earlier parses collected.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Dalronia.Drawing;
using Dalronia.Xml.Attributes;
namespace Dalronia.Formatting
{
	using CellRange = Dalronia.Formatting.Layout.Direction;
	using Geometry = Dalronia.TextData;
	using Sentinels = Dalronia.TextData;
	// Gen A (XSL-FO path) halves of LengthSpec and Margin: the members over gen A's Solver and AttributeNode box.
	// They stay out of the build with gen A; the XHTML path uses Margin.MarginCollection (MarginCollection.cs).
    internal partial struct LengthSpec
    {
        /// <summary>
        /// Returns true only for an enabled spec on an unchanged solver whose flags call for layout
        /// in the given mode; ignoreToplevelAdd suppresses some cases, and for Inner and Outer it
        /// depends on the solver's Locked state.
        /// </summary>
        public bool NeedsLayout(bool proportional, Dalronia.Formatting.Layout.Solver u, bool ignoreToplevelAdd)
        {
            // A disabled spec, or a solver that has changed, never needs layout.
            if (continuous || u.Changed)
                return false;
            // Worked cases: Unbounded needs layout only in proportional mode without
            // ignoreToplevelAdd. In non-proportional mode, Inner with ignoreToplevelAdd needs
            // layout only while the solver is unlocked, and Outer only while it is locked.
            // Relative and Ratio need layout unless ignoreToplevelAdd is set.
            return proportional
                     ? !ignoreToplevelAdd && flags == LengthSpec.Unbounded
                     : ((flags == LengthSpec.Relative || flags == LengthSpec.Ratio) && !ignoreToplevelAdd)
                       || (flags == LengthSpec.Inner && !(ignoreToplevelAdd && u.Locked))
                       || (flags == LengthSpec.Outer && !(ignoreToplevelAdd && !u.Locked));
        }
    }
    public abstract partial class Margin
    {
        /// <summary>
        /// Holds one accumulator per side and feeds each attribute value into the right side and
        /// slot; Parse must run first so m_o and m_evaluator are set before any Apply method reads
        /// them.
        /// </summary>
        internal class MarginParser
        {
            /// <summary>
            /// Exposed to callers through Accumulators and never cleared here, so values set in one
            /// Parse remain for the next, and the primary early return builds from them.
            /// </summary>
            private readonly SideMap<MarginAccumulator> sides;
            /// <summary>
            /// Set at the start of Parse's attribute loop and reset to null after it; every Apply
            /// method forwards unresolved values to it and passes it to GetLength.
            /// </summary>
            private Dalronia.Formatting.Layout.Nodes.AttributeNode m_evaluator;
            /// <summary>
            /// The element currently being parsed; each Apply method passes it to GetValue and to
            /// the evaluator callbacks, so it must be non-null while they run.
            /// </summary>
            private Dalronia.Xml.IXmlNode m_o;
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="sides">Margin values for each side. These store values being collected, so shouldn't be shared.</param>
            public MarginParser(SideMap<MarginAccumulator> sides)
            {
                this.sides = sides;
            }
            /// <summary>
            /// All margins being collected.
            /// </summary>
            public SideMap<MarginAccumulator> Accumulators
            {
                get
                {
                    // Returns the live map, not a copy, so changes a caller makes show up in later
                    // parses.
                    return sides;
                }
            }
            /// <summary>
            /// Create a set of margins (stackable or not).
            /// </summary>
            public SideMap<Margin> Parse(Dalronia.Xml.IXmlNode o, Dalronia.Formatting.Layout.Nodes.AttributeNode node, CellRange which, bool stackable, bool vertical, bool primary)
            {
                // Elements without attributes, or whose Depth lacks bit 8, take no attribute pass;
                // a primary parse still builds from what the accumulators already hold, any other
                // parse gets the zero defaults.
                if (o == null || o.Attributes == null || (o.Depth & 8) == 0)
                    return primary
                        ? SideMap<Margin>.FromStartEnd(which, sides[which.Before].Create(stackable), sides[which.After].Create(stackable), sides[which.Start].Create(vertical), sides[which.End].Create(vertical))
                        : CreateDefault(stackable, which, vertical);
                // Both fields must be set before the loop, because every Apply call below reads
                // them.
                m_o = o;
                m_evaluator = node;
                // Each attribute routes by its number to one side and one priority; the last
                // argument is the priority passed to the accumulator, so a shorthand (2) loses to
                // a single edge (6) and fixed lengths (3) lose to spacing parts (4).
                foreach (KeyValuePair<Dalronia.Xml.AttributeFactory, Dalronia.Xml.IAttribute> kv in o.Attributes)
                {
                    // Ids not listed here are skipped, so unknown attributes leave the
                    // accumulators untouched.
                    switch (kv.Key.Id)
                    {
                        case 5055:
                            // Ids 5055 and 5056 write bottom and top with priority 0, the lowest
                            // value passed anywhere in this switch.
                            ApplyEdge(kv, which.Bottom, which, 0);
                            break;
                        case 5056:
                            ApplyEdge(kv, which.Top, which, 0);
                            break;
                        case 235:
                            // Indent attributes target the evaluator node's own Edges rather than
                            // a side taken from which, and use vertical to choose between storing
                            // and forwarding.
                            ApplyIndent(kv, node.Edges.End, vertical, 5);
                            break;
                        case 713:
                            // For Before and After, vertical acts as passThrough: when it is set,
                            // all five spacing parts (length, minimum, maximum, stretch, count and
                            // flag) go to the evaluator instead of the accumulator.
                            ApplyLength(kv, which.Before, vertical, 3);
                            break;
                        case 716:
                            ApplyMinimum(kv, which.Before, vertical, 4);
                            break;
                        case 717:
                            ApplyMaximum(kv, which.Before, vertical, 4);
                            break;
                        case 715:
                            ApplyStretch(kv, which.Before, vertical, 4);
                            break;
                        case 718:
                            ApplyCount(kv, which.Before, vertical, 4);
                            break;
                        case 714:
                            ApplyFlag(kv, which.Before, vertical, 4);
                            break;
                        case 707:
                            ApplyLength(kv, which.After, vertical, 3);
                            break;
                        case 710:
                            ApplyMinimum(kv, which.After, vertical, 4);
                            break;
                        case 711:
                            ApplyMaximum(kv, which.After, vertical, 4);
                            break;
                        case 709:
                            ApplyStretch(kv, which.After, vertical, 4);
                            break;
                        case 712:
                            ApplyCount(kv, which.After, vertical, 4);
                            break;
                        case 708:
                            ApplyFlag(kv, which.After, vertical, 4);
                            break;
                        case 725:
                            // Start and End pass stackable as passThrough, the reverse of the
                            // pairing used when the margins are created after the loop.
                            ApplyLength(kv, which.Start, stackable, 3);
                            break;
                        case 728:
                            ApplyMinimum(kv, which.Start, stackable, 4);
                            break;
                        case 729:
                            ApplyMaximum(kv, which.Start, stackable, 4);
                            break;
                        case 727:
                            ApplyStretch(kv, which.Start, stackable, 4);
                            break;
                        case 730:
                            ApplyCount(kv, which.Start, stackable, 4);
                            break;
                        case 726:
                            ApplyFlag(kv, which.Start, stackable, 4);
                            break;
                        case 719:
                            ApplyLength(kv, which.End, stackable, 3);
                            break;
                        case 722:
                            ApplyMinimum(kv, which.End, stackable, 4);
                            break;
                        case 723:
                            ApplyMaximum(kv, which.End, stackable, 4);
                            break;
                        case 721:
                            ApplyStretch(kv, which.End, stackable, 4);
                            break;
                        case 724:
                            ApplyCount(kv, which.End, stackable, 4);
                            break;
                        case 720:
                            ApplyFlag(kv, which.End, stackable, 4);
                            break;
                        case 465:
                            // Single-edge attributes name physical sides, resolved through which;
                            // they use priority 6, the highest value passed in this switch.
                            ApplyEdge(kv, which.Top, which, 6);
                            break;
                        case 464:
                            ApplyEdge(kv, which.Right, which, 6);
                            break;
                        case 462:
                            ApplyEdge(kv, which.Bottom, which, 6);
                            break;
                        case 463:
                            ApplyEdge(kv, which.Left, which, 6);
                            break;
                        case 461:
                            // The shorthand expands into four ApplyEdge calls at priority 2, so
                            // each edge it sets goes through the same auto, length and zero
                            // handling as a single-edge attribute.
                            ApplyShorthand(kv, which, 2);
                            break;
                        case 744:
                            ApplyIndent(kv, node.Edges.Start, vertical, 5);
                            break;
                    }
                }
                // Once cleared, any Apply method called outside Parse sees a null element and a
                // null evaluator.
                m_o = null;
                m_evaluator = null;
                // Start and End are created with the vertical flag as their stackable argument,
                // while Before and After use stackable, so the two axes can differ in kind.
                return SideMap<Margin>.FromStartEnd(which, sides[which.Before].Create(stackable), sides[which.After].Create(stackable), sides[which.Start].Create(vertical), sides[which.End].Create(vertical));
            }
            private void ApplyIndent(KeyValuePair<Dalronia.Xml.AttributeFactory, Dalronia.Xml.IAttribute> attr, Side side, bool vertical, int scLi)
            {
                // GetValue resolves the raw attribute against the element; a null result means
                // nothing is applied and nothing is forwarded.
                Dalronia.Xml.IAttribute v = attr.Key.GetValue(m_o, attr.Value);
                if (v != null)
                {
                    // In vertical mode the indent is not accumulated here; it is handed on to the
                    // evaluator instead.
                    if (vertical)
                    {
                        // HandleAttributeEnd is the forwarding call used for stored-elsewhere
                        // values, while HandleAttributeBegin below takes values this parser could
                        // not resolve.
                        m_evaluator.HandleAttributeEnd(v, attr.Key, m_o);
                        return;
                    }
                    double t;
                    switch (v.Type)
                    {
                        case -1:
                            // The context passed to GetLength is 1024 ORed with the side;
                            // ApplyEdge uses 256 and the spacing-part methods use 1280, each with
                            // the side in the low bits.
                            t = ((Dalronia.Xml.Attributes.LengthAttribute)v).GetLength(Dalronia.Xml.Attributes.AttributeKind.Scale, m_evaluator, 1024 | (int)side);
                            // NaN means the length could not be resolved to points; a plain number
                            // 0 is still accepted as zero, and any other unresolved value goes to
                            // the evaluator.
                            if (!double.IsNaN(t))
                            {
                                // Indents use SetIfPriority rather than an Add call, so the
                                // accumulator receives a set with this priority instead of an
                                // added value.
                                sides[side].SetIfPriority(t, scLi);
                                return;
                            }
                            else
                                if (v is Dalronia.Xml.Attributes.NumberAttribute && ((Dalronia.Xml.Attributes.NumberAttribute)v).Number == 0)
                                {
                                    sides[side].SetIfPriority(0d, scLi);
                                    return;
                                }
                            break;
                    }
                    // Reached for any type other than -1 and for lengths that stay NaN and are not
                    // the number 0.
                    m_evaluator.HandleAttributeBegin(v, attr.Key, m_o);
                }
            }
            private void ApplyShorthand(KeyValuePair<Dalronia.Xml.AttributeFactory, Dalronia.Xml.IAttribute> attr, CellRange which, int scLi)
            {
                Dalronia.Xml.IAttribute v = attr.Key.GetValue(m_o, attr.Value);
                if (v != null)
                {
                    // Type -6 is treated as a ListValue whose Items are read by index; any other
                    // type goes to the evaluator whole, so a single non-list value sets no edge
                    // here.
                    if (v.Type == -6)
                    {
                        Dalronia.Xml.Attributes.ListValue list = (Dalronia.Xml.Attributes.ListValue)v;
                        int count = 0;
                        // Counts the leading non-null items, up to four, to expand the shorthand:
                        // one value goes to every side, two give top/bottom and right/left, three
                        // give top, right/left and bottom, four give each side in turn.
                        while (count < 4 && list.Items[count] != null)
                            count++;
                        // Example: items [a, b, null] give count 2, so Top gets a, Right gets b,
                        // Bottom falls back to a and Left reuses b; with [a, b, c] Bottom gets c
                        // and Left still gets b.
                        ApplyEdge(new KeyValuePair<Dalronia.Xml.AttributeFactory, Dalronia.Xml.IAttribute>(attr.Key, list.Items[0]), which.Top, which, scLi);
                        ApplyEdge(new KeyValuePair<Dalronia.Xml.AttributeFactory, Dalronia.Xml.IAttribute>(attr.Key, list.Items[count > 1 ? 1 : 0]), which.Right, which, scLi);
                        ApplyEdge(new KeyValuePair<Dalronia.Xml.AttributeFactory, Dalronia.Xml.IAttribute>(attr.Key, list.Items[count > 2 ? 2 : 0]), which.Bottom, which, scLi);
                        // Left reuses the right value unless a fourth item is given; with a single
                        // item it falls back to the first.
                        ApplyEdge(new KeyValuePair<Dalronia.Xml.AttributeFactory, Dalronia.Xml.IAttribute>(attr.Key, list.Items[count > 3 ? 3 : count > 1 ? 1 : 0]), which.Left, which, scLi);
                        return;
                    }
                    // Non-list values are not spread over the sides; the evaluator receives them
                    // unchanged.
                    m_evaluator.HandleAttributeBegin(v, attr.Key, m_o);
                }
            }
            /// <summary>
            /// Public, and also called by ApplyShorthand with a constructed key-value pair, so the
            /// key's GetValue runs again on each list item.
            /// </summary>
            public void ApplyEdge(KeyValuePair<Dalronia.Xml.AttributeFactory, Dalronia.Xml.IAttribute> attr, Side side, CellRange which, int scLi)
            {
                Dalronia.Xml.IAttribute v = attr.Key.GetValue(m_o, attr.Value);
                if (v != null)
                {
                    switch (v.Type)
                    {
                        case 1:
                            // Type 1 records an automatic edge through AddAuto with the given
                            // priority and stores no length.
                            sides[side].AddAuto(scLi);
                            return;
                        case -1:
                            // The side's enum value is ORed into the context, so the same length
                            // can resolve differently per side.
                            double t = ((Dalronia.Xml.Attributes.LengthAttribute)v).GetLength(Dalronia.Xml.Attributes.AttributeKind.Scale, m_evaluator, 256 | (int)side);
                            if (!double.IsNaN(t))
                            {
                                sides[side].AddValue(t, scLi);
                                return;
                            }
                            else
                                if (v is Dalronia.Xml.Attributes.NumberAttribute && ((Dalronia.Xml.Attributes.NumberAttribute)v).Number == 0)
                                {
                                    // A bare number 0 that GetLength could not resolve is still
                                    // stored as a zero length, so unitless zero margins never
                                    // reach the evaluator.
                                    sides[side].AddValue(0d, scLi);
                                    return;
                                }
                            break;
                    }
                    // Covers every type other than 1 and -1, plus lengths that stay NaN and are
                    // not the number 0.
                    m_evaluator.HandleAttributeBegin(v, attr.Key, m_o);
                }
            }
            /// <summary>
            /// Unlike ApplyEdge and ApplyIndent, there is no zero-number fallback here, so an
            /// unresolved 0 goes to HandleAttributeBegin.
            /// </summary>
            private void ApplyLength(KeyValuePair<Dalronia.Xml.AttributeFactory, Dalronia.Xml.IAttribute> attr, Side side, bool passThrough, int scLi)
            {
                Dalronia.Xml.IAttribute v = attr.Key.GetValue(m_o, attr.Value);
                if (v != null)
                {
                    // When passThrough is set, the value is handed to the evaluator rather than
                    // stored on this side.
                    if (passThrough)
                    {
                        m_evaluator.HandleAttributeEnd(v, attr.Key, m_o);
                        return;
                    }
                    double t;
                    switch (v.Type)
                    {
                        case -1:
                            t = ((Dalronia.Xml.Attributes.LengthAttribute)v).GetLength(Dalronia.Xml.Attributes.AttributeKind.Scale, m_evaluator, 1280 | (int)side);
                            if (!double.IsNaN(t))
                            {
                                // AddLength, rather than AddValue, fills the length slot of the
                                // side's spacing.
                                sides[side].AddLength(t, scLi);
                                return;
                            }
                            break;
                    }
                    m_evaluator.HandleAttributeBegin(v, attr.Key, m_o);
                }
            }
            /// <summary>
            /// Same flow as ApplyLength, but a resolved length goes into the side's minimum through
            /// AddMinimum.
            /// </summary>
            private void ApplyMinimum(KeyValuePair<Dalronia.Xml.AttributeFactory, Dalronia.Xml.IAttribute> attr, Side side, bool passThrough, int scLi)
            {
                Dalronia.Xml.IAttribute v = attr.Key.GetValue(m_o, attr.Value);
                if (v != null)
                {
                    if (passThrough)
                    {
                        m_evaluator.HandleAttributeEnd(v, attr.Key, m_o);
                        return;
                    }
                    double t;
                    switch (v.Type)
                    {
                        case -1:
                            t = ((Dalronia.Xml.Attributes.LengthAttribute)v).GetLength(Dalronia.Xml.Attributes.AttributeKind.Scale, m_evaluator, 1280 | (int)side);
                            if (!double.IsNaN(t))
                            {
                                sides[side].AddMinimum(t, scLi);
                                return;
                            }
                            break;
                    }
                    m_evaluator.HandleAttributeBegin(v, attr.Key, m_o);
                }
            }
            /// <summary>
            /// Same flow as ApplyLength, but a resolved length goes into the side's maximum through
            /// AddMaximum; nothing here checks it against the minimum.
            /// </summary>
            private void ApplyMaximum(KeyValuePair<Dalronia.Xml.AttributeFactory, Dalronia.Xml.IAttribute> attr, Side side, bool passThrough, int scLi)
            {
                Dalronia.Xml.IAttribute v = attr.Key.GetValue(m_o, attr.Value);
                if (v != null)
                {
                    if (passThrough)
                    {
                        m_evaluator.HandleAttributeEnd(v, attr.Key, m_o);
                        return;
                    }
                    double t;
                    switch (v.Type)
                    {
                        case -1:
                            t = ((Dalronia.Xml.Attributes.LengthAttribute)v).GetLength(Dalronia.Xml.Attributes.AttributeKind.Scale, m_evaluator, 1280 | (int)side);
                            if (!double.IsNaN(t))
                            {
                                sides[side].AddMaximum(t, scLi);
                                return;
                            }
                            break;
                    }
                    m_evaluator.HandleAttributeBegin(v, attr.Key, m_o);
                }
            }
            /// <summary>
            /// Same flow as ApplyLength, but a resolved length goes into the side's stretch through
            /// AddStretch.
            /// </summary>
            private void ApplyStretch(KeyValuePair<Dalronia.Xml.AttributeFactory, Dalronia.Xml.IAttribute> attr, Side side, bool passThrough, int scLi)
            {
                Dalronia.Xml.IAttribute v = attr.Key.GetValue(m_o, attr.Value);
                if (v != null)
                {
                    if (passThrough)
                    {
                        m_evaluator.HandleAttributeEnd(v, attr.Key, m_o);
                        return;
                    }
                    double t;
                    switch (v.Type)
                    {
                        case -1:
                            t = ((Dalronia.Xml.Attributes.LengthAttribute)v).GetLength(Dalronia.Xml.Attributes.AttributeKind.Scale, m_evaluator, 1280 | (int)side);
                            if (!double.IsNaN(t))
                            {
                                sides[side].AddStretch(t, scLi);
                                return;
                            }
                            break;
                    }
                    m_evaluator.HandleAttributeBegin(v, attr.Key, m_o);
                }
            }
            /// <summary>
            /// Takes integers and type 1 instead of lengths; passThrough still forwards before any
            /// type check.
            /// </summary>
            private void ApplyCount(KeyValuePair<Dalronia.Xml.AttributeFactory, Dalronia.Xml.IAttribute> attr, Side side, bool passThrough, int scLi)
            {
                Dalronia.Xml.IAttribute v = attr.Key.GetValue(m_o, attr.Value);
                if (v != null)
                {
                    if (passThrough)
                    {
                        m_evaluator.HandleAttributeEnd(v, attr.Key, m_o);
                        return;
                    }
                    switch (v.Type)
                    {
                        case -3:
                            // Type -3 is cast to IntegerAttribute and its Value is stored as
                            // given, with no range check here.
                            sides[side].AddCount(((Dalronia.Xml.Attributes.IntegerAttribute)v).Value, scLi);
                            return;
                        case 1:
                            // The auto keyword (type 1) counts as an unlimited count,
                            // int.MaxValue.
                            sides[side].AddCount(int.MaxValue, scLi);
                            return;
                    }
                    m_evaluator.HandleAttributeBegin(v, attr.Key, m_o);
                }
            }
            /// <summary>
            /// Maps type 1 to true and type 2 to false; any other type goes to the evaluator.
            /// </summary>
            private void ApplyFlag(KeyValuePair<Dalronia.Xml.AttributeFactory, Dalronia.Xml.IAttribute> attr, Side side, bool passThrough, int scLi)
            {
                Dalronia.Xml.IAttribute v = attr.Key.GetValue(m_o, attr.Value);
                if (v != null)
                {
                    if (passThrough)
                    {
                        m_evaluator.HandleAttributeEnd(v, attr.Key, m_o);
                        return;
                    }
                    switch (v.Type)
                    {
                        case 1:
                            sides[side].AddFlag(true, scLi);
                            return;
                        case 2:
                            sides[side].AddFlag(false, scLi);
                            return;
                    }
                    m_evaluator.HandleAttributeBegin(v, attr.Key, m_o);
                }
            }
            /// <summary>
            /// Builds the map used when an element has no attributes to read and the parse is not
            /// primary; every side is a fresh zero margin, so nothing is taken from the
            /// accumulators.
            /// </summary>
            public SideMap<Margin> CreateDefault(bool stackable, CellRange which, bool vertical)
            {
                CellRange w = which;
                // Before/After defaults follow stackable and Start/End defaults follow vertical,
                // matching how Parse creates each side.
                Margin start = stackable ? ((Margin)new StackedMargin(Sentinels.Empty)) : (Margin)new LengthMargin(0, false, true);
                // Before and After are both stacked margins over Sentinels.Empty when stackable,
                // otherwise zero LengthMargins.
                Margin start2 = stackable ? ((Margin)new StackedMargin(Sentinels.Empty)) : (Margin)new LengthMargin(0, false, true);
                // Start and End switch on vertical instead, with the ternary written negated but
                // giving the same choice: stacked when vertical, zero length otherwise.
                Margin end = !vertical ? ((Margin)new LengthMargin(0, false, true)) : (Margin)new StackedMargin(Sentinels.Empty);
                Margin end2 = !vertical ? ((Margin)new LengthMargin(0, false, true)) : (Margin)new StackedMargin(Sentinels.Empty);
                // Argument order matches Parse: the first pair fills Before and After, the second
                // Start and End, whatever the local names say.
                return SideMap<Margin>.FromStartEnd(w, start, start2, end, end2);
            }
        }
    }
}
