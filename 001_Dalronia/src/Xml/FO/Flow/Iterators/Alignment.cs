/*
 * Resolves how inline content sits on its parent's baseline, and merges conditional spacing with
 * padding and borders. SpaceSpecifier gathers space values through its merge methods, then turns
 * them into one length; a consume or combine call clears the stored value afterwards. Alignment is
 * built first by CreateFromContext, or by ResolveAlignment / ResolveInlineAlignment from a parent
 * Alignment. ResolveAlignment picks the baseline table and the dominant metric key.
 * ApplyAlignmentAdjust then moves the shift, and AdjustShift applies the above/below extents when
 * the key is ItalicAngle or Underline. Parent baselines are reused by reference wherever nothing
 * changes, which lets ApplyAlignmentAdjust hand back the parent itself.
 */
using FoAttribute = Dalronia.Xml.FO.IAttributeValue;
using KeywordAttribute = Dalronia.Xml.IStringAttribute;
using IPropertySource = Dalronia.Xml.IContext;
using System;
namespace Dalronia.Xml.FO.Flow.Iterators
{
    using Dalronia.Core;
    using Dalronia.Drawing.Fonts;
    using Dalronia.Xml.FO.Borders;
    using Dalronia.Xml.FO.Formatting;
    /// <summary>
    /// Holds a pending space as a fixed part (Add) plus a fuzzy part (Value). The fuzzy part is
    /// dropped while the space is conditional and Value is normal.
    /// </summary>
    internal class SpaceSpecifier
    {
        public double Add;
        public FuzzyNumber Value;
        public bool IsConditional;
        /// <summary>
        /// A fresh specifier starts conditional with no fuzzy value, so GetLength returns 0 until
        /// something is merged in.
        /// </summary>
        public SpaceSpecifier()
        {
            Add = 0d;
            IsConditional = true;
            Value = FuzzyNumber.None;
        }
        public SpaceSpecifier(double add, bool conditional, FuzzyNumber value)
        {
            Add = add;
            IsConditional = conditional;
            Value = value;
        }
        public SpaceSpecifier(SpaceSpecifier other)
        {
            Add = other.Add;
            Value = other.Value;
            IsConditional = other.IsConditional;
        }
        /// <summary>
        /// The reference argument is not used here; only Value.Minimum contributes. For example,
        /// Add=2, IsConditional=false and Value.Minimum=3 give 5; the same values with
        /// IsConditional=true and a normal Value give 2.
        /// </summary>
        public double GetLength(double reference)
        {
            return Add + ((IsConditional && Value.IsNormal) ? 0 : Value.Minimum);
        }
        public double ConsumeLength(double reference)
        {
            double result = 0;
            if (!IsConditional || !Value.IsNormal)
            {
                result = Value.ToDouble(reference);
            }
            Value = FuzzyNumber.None;
            return result;
        }
        /// <summary>
        /// The incoming value is passed first and the stored one second, with the conditional flag
        /// deciding how FuzzyNumber.Combine treats them.
        /// </summary>
        public void MergeLength(FuzzyNumber value)
        {
            Value = FuzzyNumber.Combine(value, Value, IsConditional);
        }
        /// <summary>
        /// The array is first collapsed into one FuzzyNumber under the same conditional flag, then
        /// merged with the stored value, so an empty params list still goes through Combine.
        /// </summary>
        public void MergeLengths(params FuzzyNumber[] values)
        {
            Value = FuzzyNumber.Combine(Value, FuzzyNumber.Combine(IsConditional, values), IsConditional);
        }
        /// <summary>
        /// Merges the space first, so the discard flag (discardable, conditional and a normal
        /// merged Value) reflects the new space. Every path leaves the specifier unconditional with
        /// no value, or returns 0 after clearing padding and border.
        /// </summary>
        public double Combine(ref Spacing padding, ref BorderSpecification border, FuzzyNumber space, bool discardable)
        {
            Value = FuzzyNumber.Combine(Value, space, IsConditional);
            double result;
            // When ShouldKeep returns true for the flag, the border is reset to None and
            // contributes nothing; padding then decides between dropping everything and returning
            // its width.
            if (border.ShouldKeep(discardable && IsConditional && Value.IsNormal))
            {
                border = BorderSpecification.None;
                // Here padding is collapsed as well, so the whole edge contributes 0 and the
                // caller's padding and border both become None. Value and IsConditional are left
                // untouched on this path.
                if (padding.AllowsCollapse(discardable && IsConditional && Value.IsNormal))
                {
                    padding = Spacing.None;
                    return 0;
                }
                // Border is already gone, so only padding width and, if not suppressed, the fuzzy
                // minimum count; for instance padding 4 and minimum 2 on an unconditional space
                // give 6.
                result = padding.Width + ((IsConditional && Value.IsNormal) ? 0 : Value.Minimum);
                IsConditional = false;
                Value = FuzzyNumber.None;
                return result;
            }
            // Border length, padding width and the fuzzy minimum are all summed, e.g. border 1,
            // padding 4 and minimum 2 give 7.
            double total = border.Length + padding.Width + ((IsConditional && Value.IsNormal) ? 0 : Value.Minimum);
            IsConditional = false;
            Value = FuzzyNumber.None;
            return total;
        }
        /// <summary>
        /// Same computation as the ref overload, but the resets of padding and border to None land
        /// only on these parameters, never on the caller's variables.
        /// </summary>
        public double Combine(Spacing padding, BorderSpecification border, FuzzyNumber space, bool discardable)
        {
            return Combine(ref padding, ref border, space, discardable);
        }
    }
    /// <summary>
    /// Carries the baseline table used for an area (baseline), the metric key it aligns on
    /// (dominantBaseline), an accumulated shift, and a size value. Instances may be shared with the
    /// parent when nothing differs.
    /// </summary>
    internal class Alignment
    {
        /// <summary>
        /// Compared by reference in ApplyAlignmentAdjust, so reusing the parent's instance instead
        /// of building an equal one matters.
        /// </summary>
        private ScaledLength baseline;
        public ScaledLength Baseline
        {
            get
            {
                return baseline;
            }
        }
        /// <summary>
        /// ItalicAngle and Underline here mark alignments whose shift still depends on the
        /// above/below extents passed to AdjustShift or ApplyAlignmentAdjust.
        /// </summary>
        private MetricKey dominantBaseline;
        public MetricKey DominantBaseline
        {
            get
            {
                return dominantBaseline;
            }
        }
        private double shift;
        public double Shift
        {
            get
            {
                return shift;
            }
            set
            {
                shift = value;
            }
        }
        /// <summary>
        /// Filled from Properties.GetBaselineShift in ResolveAlignment and compared with the
        /// parent's value before the parent is reused.
        /// </summary>
        private double fontSize;
        public double FontSize
        {
            get
            {
                return fontSize;
            }
        }
        /// <summary>
        /// Mutates this instance: Underline lowers the shift by below and ItalicAngle raises it by
        /// above, e.g. shift 0 with above 10 becomes 10. Every other key leaves the shift
        /// unchanged.
        /// </summary>
        public void AdjustShift(double above, double below)
        {
            switch (dominantBaseline)
            {
                case MetricKey.Underline:
                    shift -= below;
                    return;
                case MetricKey.ItalicAngle:
                    shift += above;
                    return;
                default:
                    return;
            }
        }
        /// <summary>
        /// Produces the root alignment, with shift and size set to 0 and dominantBaseline left at
        /// its default.
        /// </summary>
        public static Alignment CreateFromContext(AlignmentContext context)
        {
            Alignment result = new Alignment();
            try
            {
                // The baseline table comes from the font metrics' box for Latin in the context's
                // block-progression direction, scaled by the context font size.
                result.baseline = new ScaledLength(new TextDirection(0, context.BlockProgression), context.Font.Metrics, context.Font.Metrics.GetBox(BaselineMode.Latin, context.BlockProgression.IsVertical), context.FontSize);
                result.fontSize = 0;
                result.shift = 0;
            }
            catch
            {
                // Any exception while building the baseline is reported as a warning rather than
                // thrown, and the returned instance keeps its default baseline.
                context.Properties.Diagnostics.Warnings.Add(new Error("No fonts available.", "FO"));
            }
            return result;
        }
        /// <summary>
        /// Works in two passes over the area's attributes: the dominant-baseline value decides
        /// which baseline table to use, then the alignment-baseline value decides the key and
        /// starting shift. Unrecognised attribute types add a warning and fall back to the parent's
        /// baseline or direction.
        /// </summary>
        public static Alignment ResolveAlignment(AlignmentContext area, double relativeSize, Alignment parent, BaselineMode script)
        {
            Alignment result = new Alignment();
            // Computed against the area's own font size; the branch for type 18 recomputes it
            // against the parent's scale instead.
            result.fontSize = area.Properties.GetBaselineShift(relativeSize, area.FontSize);
            FoAttribute dominantAttribute = area.Element[XslFoSchema.DominantBaselineAttribute];
            // Defaults to the parent's key, so types that do not set a key compare equal to the
            // parent in the reuse checks.
            MetricKey dominant = parent.baseline.Direction;
            // Set by the branches that only choose a metric key; the shared block after the switch
            // then builds or reuses the baseline.
            bool byKey = false;
            switch (dominantAttribute.Type)
            {
                // Reuses the parent table unless a nonzero size was resolved and the area's font
                // size differs from the parent's factor, in which case the parent table is
                // rescaled.
                case 1:
                    if (result.fontSize != 0)
                    {
                        if (area.FontSize != parent.baseline.Factor)
                        {
                            result.baseline = new ScaledLength(parent.baseline, area.FontSize);
                        }
                        else
                        {
                            result.baseline = parent.baseline;
                        }
                    }
                    else
                    {
                        result.baseline = parent.baseline;
                    }
                    break;
                // Derives the key from the script attribute when a font is present and the script
                // parses to a known mode; "none" or an unparsed script keeps the parent's key.
                case 17:
                    KeywordAttribute scriptAttribute = area.Element[XslFoSchema.ScriptAttribute] as KeywordAttribute;
                    if (area.Font != null)
                    {
                        if (scriptAttribute != null && scriptAttribute.Value != "none")
                        {
                            BaselineMode parsedScript = ScriptTags.ParseScript(scriptAttribute.Value);
                            if (parsedScript != BaselineMode.Unknown)
                            {
                                dominant = area.Font.Metrics.GetBox(parsedScript, area.BlockProgression.IsVertical);
                            }
                        }
                    }
                    // The parent table is shared only if key, font, size and orientation all
                    // match, so any difference forces a new ScaledLength on the next line.
                    if (dominant == parent.baseline.Direction)
                    {
                        if (area.Font == null || (object)area.Font == (object)parent.baseline.Source)
                        {
                            if (area.FontSize == parent.baseline.Factor)
                            {
                                if (area.BlockProgression.IsVertical == parent.baseline.Context.IsFlipped)
                                {
                                    result.baseline = parent.baseline;
                                    break;
                                }
                            }
                        }
                    }
                    // Without a font of its own, the area keeps the parent's metric source but may
                    // still get a new key or size.
                    result.baseline = new ScaledLength(new TextDirection(0, area.BlockProgression), ((area.Font == null) ? parent.baseline.Source : area.Font.Metrics), dominant, area.FontSize);
                    break;
                // Keeps the parent table and measures the size against the parent's scale factor
                // rather than the area font size.
                case 18:
                    result.baseline = parent.baseline;
                    result.fontSize = area.Properties.GetBaselineShift(relativeSize, parent.baseline.Factor);
                    break;
                // Rescales the parent table whenever the font size differs, regardless of the
                // resolved size value.
                case 19:
                    if (area.FontSize != parent.baseline.Factor)
                    {
                        result.baseline = new ScaledLength(parent.baseline, area.FontSize);
                    }
                    else
                    {
                        result.baseline = parent.baseline;
                    }
                    break;
                // This and the following cases only select a key; type 2 keeps the parent's key.
                case 2:
                    byKey = true;
                    break;
                case 4:
                    dominant = MetricKey.StemV;
                    byKey = true;
                    break;
                case 5:
                    dominant = MetricKey.CapHeight;
                    byKey = true;
                    break;
                case 6:
                    dominant = MetricKey.XHeight;
                    byKey = true;
                    break;
                case 8:
                    dominant = MetricKey.StemH;
                    byKey = true;
                    break;
                case 9:
                    dominant = MetricKey.Ascender;
                    byKey = true;
                    break;
                case 10:
                    dominant = MetricKey.None;
                    byKey = true;
                    break;
                case 11:
                    dominant = MetricKey.Descender;
                    byKey = true;
                    break;
                case 12:
                    dominant = MetricKey.LineGap;
                    byKey = true;
                    break;
                default:
                    area.Properties.Diagnostics.Warnings.Add(new Warning("Invalid dominant-baseline value.", "FO", ErrorLocation.Create(area)));
                    result.baseline = parent.baseline;
                    break;
            }
            if (byKey)
            {
                // Same four-way test as the type-17 branch; matching all of them keeps reference
                // identity with the parent.
                if (dominant == parent.baseline.Direction
                    && (area.Font == null || (object)area.Font == (object)parent.baseline.Source)
                    && area.FontSize == parent.baseline.Factor
                    && area.BlockProgression.IsVertical == parent.baseline.Context.IsFlipped)
                {
                    result.baseline = parent.baseline;
                }
                else
                {
                    result.baseline = new ScaledLength(new TextDirection(0, area.BlockProgression), ((area.Font == null) ? parent.baseline.Source : area.Font.Metrics), dominant, area.FontSize);
                }
            }
            // Second pass: for most metric keys the starting shift is the parent table's offset
            // for that key.
            FoAttribute alignmentAttribute = area.Element[XslFoSchema.AlignmentBaselineAttribute];
            switch (alignmentAttribute.Type)
            {
                case 1:
                    // A known script and a font let the key come from the font's box for that
                    // script; ResolveInlineAlignment passes Unknown, so it always takes the else
                    // branch.
                    if (script != BaselineMode.Unknown && area.Font != null)
                    {
                        result.dominantBaseline = area.Font.Metrics.GetBox(script, area.BlockProgression.IsVertical);
                        result.shift = parent.baseline[result.dominantBaseline];
                    }
                    else
                    {
                        result.dominantBaseline = parent.baseline.Direction;
                    }
                    break;
                case 2:
                    result.dominantBaseline = parent.baseline.Direction;
                    break;
                // ItalicAngle and Underline (type 7) get no shift here; their shift comes from the
                // above/below extents later.
                case 3:
                    result.dominantBaseline = MetricKey.ItalicAngle;
                    break;
                case 4:
                    result.dominantBaseline = MetricKey.StemV;
                    result.shift = parent.baseline[MetricKey.StemV];
                    break;
                case 5:
                    result.dominantBaseline = MetricKey.CapHeight;
                    result.shift = parent.baseline[MetricKey.CapHeight];
                    break;
                case 6:
                    result.dominantBaseline = MetricKey.XHeight;
                    result.shift = parent.baseline[MetricKey.XHeight];
                    break;
                case 7:
                    result.dominantBaseline = MetricKey.Underline;
                    break;
                case 8:
                    result.dominantBaseline = MetricKey.StemH;
                    result.shift = parent.baseline[MetricKey.StemH];
                    break;
                case 9:
                    result.dominantBaseline = MetricKey.Ascender;
                    result.shift = parent.baseline[MetricKey.Ascender];
                    break;
                case 10:
                    result.dominantBaseline = MetricKey.None;
                    result.shift = parent.baseline[MetricKey.None];
                    break;
                case 11:
                    result.dominantBaseline = MetricKey.Descender;
                    result.shift = parent.baseline[MetricKey.Descender];
                    break;
                case 12:
                    result.dominantBaseline = MetricKey.LineGap;
                    result.shift = parent.baseline[MetricKey.LineGap];
                    break;
                // Types 13 to 16 depend on the block-progression vertical edge; Backward and
                // AfterEdge choose different keys, and any other edge falls back to the parent's
                // key with no shift.
                case 13:
                    SideKind side = area.BlockProgression.VerticalEdge;
                    switch (side)
                    {
                        case SideKind.Backward:
                            result.dominantBaseline = MetricKey.ItalicAngle;
                            break;
                        case SideKind.AfterEdge:
                            result.dominantBaseline = MetricKey.Underline;
                            break;
                        default:
                            result.dominantBaseline = parent.baseline.Direction;
                            break;
                    }
                    break;
                case 14:
                    SideKind reverseSide = area.BlockProgression.VerticalEdge;
                    switch (reverseSide)
                    {
                        case SideKind.Backward:
                            result.dominantBaseline = MetricKey.Underline;
                            break;
                        case SideKind.AfterEdge:
                            result.dominantBaseline = MetricKey.ItalicAngle;
                            break;
                        default:
                            result.dominantBaseline = parent.baseline.Direction;
                            break;
                    }
                    break;
                case 15:
                    SideKind centerSide = area.BlockProgression.VerticalEdge;
                    switch (centerSide)
                    {
                        case SideKind.Backward:
                            result.dominantBaseline = MetricKey.StemV;
                            result.shift = parent.baseline[MetricKey.StemV];
                            break;
                        case SideKind.AfterEdge:
                            result.dominantBaseline = MetricKey.StemH;
                            result.shift = parent.baseline[MetricKey.StemH];
                            break;
                        default:
                            result.dominantBaseline = parent.baseline.Direction;
                            break;
                    }
                    break;
                case 16:
                    switch (area.BlockProgression.VerticalEdge)
                    {
                        case SideKind.Backward:
                            result.dominantBaseline = MetricKey.StemH;
                            result.shift = parent.baseline[MetricKey.StemH];
                            break;
                        case SideKind.AfterEdge:
                            result.dominantBaseline = MetricKey.StemH;
                            result.shift = parent.baseline[MetricKey.StemH];
                            break;
                        default:
                            result.dominantBaseline = parent.baseline.Direction;
                            break;
                    }
                    break;
                // Unknown types warn and keep the parent's key, leaving shift at 0.
                default:
                    area.Properties.Diagnostics.Warnings.Add(new Warning("Invalid dominant-baseline value.", "FO", ErrorLocation.Create(area)));
                    result.dominantBaseline = parent.baseline.Direction;
                    break;
            }
            return result;
        }
        /// <summary>
        /// Uses no script, then swaps the baseline for an EdgeOffsets built from the area and the
        /// resolved key. That new object can never be the parent's baseline, so
        /// ApplyAlignmentAdjust never returns the parent for it.
        /// </summary>
        public static Alignment ResolveInlineAlignment(AlignmentContext area, double relativeSize, Alignment parent)
        {
            Alignment result = Alignment.ResolveAlignment(area, relativeSize, parent, BaselineMode.Unknown);
            result.baseline = new Dalronia.Xml.FO.Flow.Rules.BidiInline.EdgeOffsets(area, result.baseline.Direction);
            return result;
        }
        /// <summary>
        /// Mutates the given alignment's shift according to the alignment-adjust attribute, then
        /// returns either that alignment or the parent when the result adds nothing.
        /// </summary>
        public static Alignment ApplyAlignmentAdjust(Alignment alignment, AlignmentContext area, Alignment parent, double above, double below, double referenceLength, double baselineOffset, bool useEdges)
        {
            FoAttribute adjustAttribute = area.Element[XslFoSchema.AlignmentAdjustAttribute];
            double adjust;
            switch (adjustAttribute.Type)
            {
                // Adjusts by the current key: ItalicAngle lowers by above, Underline raises by
                // below, and other keys subtract the table offset for the key.
                case 1:
                    switch (alignment.dominantBaseline)
                    {
                        case MetricKey.ItalicAngle:
                            alignment.shift -= above;
                            break;
                        case MetricKey.Underline:
                            alignment.shift += below;
                            break;
                        // For these keys, useEdges switches to adding the area's after-edge length
                        // instead of subtracting the table offset.
                        case MetricKey.None:
                        case MetricKey.Ascender:
                        case MetricKey.Descender:
                            if (useEdges)
                            {
                                alignment.shift += area.Edges.AfterEdge.Length;
                            }
                            else
                            {
                                alignment.shift -= alignment.baseline[alignment.dominantBaseline];
                            }
                            break;
                        default:
                            alignment.shift -= alignment.baseline[alignment.dominantBaseline];
                            break;
                    }
                    break;
                // A NaN baselineOffset means no offset is available, and the shift is left
                // unchanged.
                case 2:
                    if (!double.IsNaN(baselineOffset))
                    {
                        alignment.shift -= baselineOffset;
                    }
                    break;
                case 3:
                    alignment.shift -= above;
                    break;
                case 4:
                    alignment.shift -= alignment.baseline[MetricKey.StemV];
                    break;
                case 5:
                    alignment.shift -= alignment.baseline[MetricKey.CapHeight];
                    break;
                case 6:
                    alignment.shift -= alignment.baseline[MetricKey.XHeight];
                    break;
                case 7:
                    alignment.shift += below;
                    break;
                case 8:
                    alignment.shift -= alignment.baseline[MetricKey.StemH];
                    break;
                case 9:
                    alignment.shift -= alignment.baseline[MetricKey.Ascender];
                    break;
                case 10:
                    alignment.shift -= alignment.baseline[MetricKey.None];
                    break;
                case 11:
                    alignment.shift -= alignment.baseline[MetricKey.Descender];
                    break;
                case 12:
                    alignment.shift -= alignment.baseline[MetricKey.LineGap];
                    break;
                // Types 13 to 16 mirror the edge-dependent cases of ResolveAlignment; edges other
                // than Backward and AfterEdge change nothing.
                case 13:
                    SideKind side = area.BlockProgression.VerticalEdge;
                    switch (side)
                    {
                        case SideKind.Backward:
                            alignment.shift -= above;
                            break;
                        case SideKind.AfterEdge:
                            alignment.shift += below;
                            break;
                        default:
                            break;
                    }
                    break;
                case 14:
                    SideKind reverseSide = area.BlockProgression.VerticalEdge;
                    switch (reverseSide)
                    {
                        case SideKind.Backward:
                            alignment.shift += below;
                            break;
                        case SideKind.AfterEdge:
                            alignment.shift -= above;
                            break;
                        default:
                            break;
                    }
                    break;
                case 15:
                    SideKind centerSide = area.BlockProgression.VerticalEdge;
                    switch (centerSide)
                    {
                        case SideKind.Backward:
                            alignment.shift -= alignment.baseline[MetricKey.StemV];
                            break;
                        case SideKind.AfterEdge:
                            alignment.shift -= alignment.baseline[MetricKey.StemH];
                            break;
                        default:
                            break;
                    }
                    break;
                case 16:
                    switch (area.BlockProgression.VerticalEdge)
                    {
                        case SideKind.Backward:
                            alignment.shift -= alignment.baseline[MetricKey.StemH];
                            break;
                        case SideKind.AfterEdge:
                            alignment.shift -= alignment.baseline[MetricKey.StemV];
                            break;
                        default:
                            break;
                    }
                    break;
                // Any other type is read as a length relative to referenceLength and converted to
                // points; it is added to the shift when it is a number.
                default:
                    adjust = adjustAttribute.ToLength((IPropertySource)area.Properties, referenceLength).GetPoints();
                    // NaN marks an unusable length, so the shift stays as it was and only a
                    // warning is added.
                    if (double.IsNaN(adjust))
                    {
                        area.Properties.Diagnostics.Warnings.Add(new Warning("Invalid alignment-adjust value", "FO", ErrorLocation.Create(area)));
                    }
                    else
                    {
                        alignment.shift += adjust;
                    }
                    break;
            }
            // With zero shift, the same key, the same baseline object and the same size, the
            // parent is returned so callers share it. ItalicAngle and Underline are never
            // collapsed, because AdjustShift still changes their shift.
            if (alignment.shift == 0 && alignment.dominantBaseline == parent.dominantBaseline && (object)alignment.baseline == (object)parent.baseline && alignment.fontSize == parent.fontSize && alignment.dominantBaseline != MetricKey.ItalicAngle && alignment.dominantBaseline != MetricKey.Underline)
            {
                return parent;
            }
            return alignment;
        }
    }
}
