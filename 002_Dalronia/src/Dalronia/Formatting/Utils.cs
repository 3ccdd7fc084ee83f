/*
 * Holds sizing data for layout and margins, and builds margins from prioritized settings.
 * LengthSpec is a value struct that keeps a length, column and page number with a flags byte and a
 * continuous switch; its Computed getters clamp or replace the stored numbers depending on the
 * flag, and Merge combines two specs by taking maxima. MarginAccumulator feeds values, each tagged
 * with a priority, into a shared builder and tracks the highest priorities it has seen. Its Create
 * method then returns either a StackedMargin that wraps the builder's result or a LengthMargin
 * holding a single number, and clears its state so the accumulator can be reused.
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
    internal partial struct LengthSpec
    {
        /// <summary>
        /// Flags 0 to 3 are the cases ComputedLength switches on; Default below has the same value
        /// as Fixed.
        /// </summary>
        public const byte Fixed = 0x00;
        public const byte AtLeast = 0x01;
        public const byte AtMost = 0x02;
        public const byte Unbounded = 0x03;
        public const float MinusOne = -1;
        public const float MaxValue = float.MaxValue;

        /// <summary>
        /// Flags 4 to 8 are read by the Is properties; their setters only ever raise the flag, so
        /// the highest one set wins.
        /// </summary>
        public const byte Default = 0x00;
        public const byte Proportional = 0x04;
        public const byte Ratio = 0x05;
        public const byte Relative = 0x06;
        public const byte Inner = 0x07;
        public const byte Outer = 0x08;

        public const float NegInfinity = float.NegativeInfinity;
        public const float PosInfinity = float.PositiveInfinity;
        public const float One = 1;

        /// <summary>
        /// Exposed as Disabled; when true, most Computed getters return positive infinity instead
        /// of the stored number.
        /// </summary>
        private bool continuous;
        private byte flags;
        private float length;
        private float column;
        private float page;

        /// <summary>
        /// Starts with flags 0 and continuous false, so the Computed getters return the raw
        /// numbers.
        /// </summary>
        public LengthSpec(float length, float column, float page)
        {
            this.length = length;
            this.column = column;
            this.page = page;
            this.flags = 0;
            this.continuous = false;
        }
        public LengthSpec(float length, float column, float page, bool continuous, byte flags)
        {
            this.length = length;
            this.column = column;
            this.page = page;
            this.continuous = continuous;
            this.flags = flags;
        }
        /// <summary>
        /// All three values are negative infinity, so Merge with Auto keeps the other spec's
        /// numbers, because Math.Max picks the larger value.
        /// </summary>
        public static LengthSpec Auto
        {
            get
            {
                return new LengthSpec(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
            }
        }
        public bool Disabled
        {
            get
            {
                return this.continuous;
            }
            set
            {
                this.continuous = value;
            }
        }
        /// <summary>
        /// Setting true lifts flags to 4 only when it is lower, and setting false clears it only
        /// when it is exactly 4; with flags 6, setting true leaves 6 and the getter still reads
        /// false.
        /// </summary>
        public bool IsProportional
        {
            get
            {
                return this.flags == 4;
            }
            set
            {
                if (value)
                {
                    if (4 > this.flags)
                        this.flags = 4;
                }
                else if (4 == this.flags)
                    this.flags = 0;
            }
        }
        /// <summary>
        /// Example with flags AtLeast: a length of -5 reads as -1 and a length of 3 reads as 3.
        /// Unbounded gives negative infinity even when continuous is set, and flags 4 to 8 return
        /// the raw length.
        /// </summary>
        public float ComputedLength
        {
            get
            {
                switch (flags)
                {
                    case LengthSpec.Fixed:
                        return continuous ? float.PositiveInfinity : length;
                    case LengthSpec.AtLeast:
                        return continuous ? float.PositiveInfinity : length > MinusOne ? length : MinusOne;
                    case LengthSpec.AtMost:
                        return continuous ? float.PositiveInfinity : length > MaxValue ? length : MaxValue;
                    case LengthSpec.Unbounded:
                        return float.NegativeInfinity;
                    default:
                        return length;
                }
            }
            // Writes the raw length without touching flags, so the next read may still clamp it.
            set
            {
                this.length = value;
            }
        }
        /// <summary>
        /// Flags 0 give the raw column, flags 4 raise it to at least 1 (0.5 reads as 1), and every
        /// other flag, including 1 to 3, gives negative infinity.
        /// </summary>
        public float ComputedColumn
        {
            get
            {
                switch (flags)
                {
                    case 0:
                        return continuous ? float.PositiveInfinity : column;
                    case 4:
                        return continuous ? float.PositiveInfinity : column > 1 ? column : 1;
                    default:
                        return float.NegativeInfinity;
                }
            }
            set
            {
                this.column = value;
            }
        }
        /// <summary>
        /// Same as ComputedColumn for flags 0 and 4, but other flags return the raw page rather
        /// than negative infinity.
        /// </summary>
        public float ComputedPage
        {
            get
            {
                switch (flags)
                {
                    case 0:
                        return continuous ? float.PositiveInfinity : page;
                    case 4:
                        return continuous ? float.PositiveInfinity : page > 1 ? page : 1;
                    default:
                        return page;
                }
            }
            set
            {
                this.page = value;
            }
        }
        /// <summary>
        /// Takes the maximum of each number, ORs continuous and keeps the higher flag; {2,5,1,
        /// flags 4} merged with {3,1,1, flags 6} gives {3,5,1, flags 6}.
        /// </summary>
        public void Merge(LengthSpec other)
        {
            this.length = Math.Max(this.length, other.length);
            this.column = Math.Max(this.column, other.column);
            this.page = Math.Max(this.page, other.page);
            this.continuous |= other.continuous;
            if (flags < other.flags)
                flags = other.flags;
        }
        /// <summary>
        /// Copies only the three numbers; this spec's flags and continuous stay as they were.
        /// </summary>
        public void CopyFrom(ref LengthSpec value)
        {
            this.length = value.length;
            this.column = value.column;
            this.page = value.page;
        }
        /// <summary>
        /// Setting false never lowers flags, so IsRatio = false on a Ratio spec leaves flags at 5.
        /// </summary>
        public bool IsRatio
        {
            get
            {
                return flags == LengthSpec.Ratio;
            }
            set
            {
                if (value && flags < LengthSpec.Ratio)
                    flags = LengthSpec.Ratio;
            }
        }
        public bool IsRelative
        {
            get
            {
                return flags == LengthSpec.Relative;
            }
            set
            {
                if (value && flags < LengthSpec.Relative)
                    flags = LengthSpec.Relative;
            }
        }
        public bool IsInner
        {
            get
            {
                return flags == LengthSpec.Inner;
            }
            set
            {
                if (value && flags < LengthSpec.Inner)
                    flags = LengthSpec.Inner;
            }
        }
        public bool IsOuter
        {
            get
            {
                return flags == LengthSpec.Outer;
            }
            set
            {
                if (value && flags < LengthSpec.Outer)
                    flags = LengthSpec.Outer;
            }
        }
        /// <summary>
        /// Writes any byte directly, bypassing the raise-only rule of the Is setters; values above
        /// 8 fall into the default branches of the Computed getters.
        /// </summary>
        public byte Flags
        {
            get
            {
                return flags;
            }
            set
            {
                flags = value;
            }
        }
        public float Length
        {
            get
            {
                return length;
            }
            set
            {
                length = value;
            }
        }
        public float Column
        {
            get
            {
                return column;
            }
            set
            {
                column = value;
            }
        }
        public float Page
        {
            get
            {
                return page;
            }
            set
            {
                page = value;
            }
        }
    }
    /// <summary>
    /// Shared superclass for margin and padding.
    /// </summary>
    public abstract partial class Margin : ICloneable<Margin>, System.ICloneable
    {
        public abstract Margin Clone();
        /// <summary>
        /// Only StackedMargin supports this; LengthMargin throws on both get and set.
        /// </summary>
        public abstract Geometry Content
        {
            get;
            set;
        }
        /// <summary>
        /// Forwards the untyped clone to the typed Clone.
        /// </summary>
        object System.ICloneable.Clone()
        {
            return Clone();
        }
        /// <summary>
        /// Implement property setters and result functions for type Margin.
        /// </summary>
        public class MarginAccumulator
        {
            /// <summary>
            /// Passed in by the caller and cleared by Create through builder.Reset after each
            /// margin is produced.
            /// </summary>
            private readonly Geometry.SimpleFuzzy.SimpleBuilder builder;
            /// <summary>
            /// explicitValue and explicitPriority hold the winner of SetIfPriority; maxPriority
            /// holds the highest priority passed to any Add method.
            /// </summary>
            private double explicitValue;
            private int explicitPriority;
            private int maxPriority;

            /// <summary>
            /// When true, AddValue skips UpdateNegated; Create does not reset it.
            /// </summary>
            public bool IsExplicit;
            /// <summary>
            /// Constructor.
            /// </summary>
            public MarginAccumulator(Geometry.SimpleFuzzy.SimpleBuilder builder)
            {
                this.builder = builder;
            }
            /// <summary>
            /// Uses &gt;=, so a later call at the same priority replaces the value: (5, 2) then (7,
            /// 2) leaves 7.
            /// </summary>
            public void SetIfPriority(double value, int scList)
            {
                if (scList >= explicitPriority)
                {
                    explicitPriority = scList;
                    explicitValue = value;
                }
            }
            /// <summary>
            /// Marks the entry with rank 1, while AddLength, AddMinimum, AddMaximum and AddStretch
            /// use rank 0.
            /// </summary>
            public void AddValue(double value, int scList)
            {
                maxPriority = Math.Max(maxPriority, scList);
                if (!IsExplicit)
                    builder.UpdateNegated(false, scList);
                builder.Data.Set(value, true, true, true, scList);
                builder.Data.UpdateRank(1, scList);
            }
            /// <summary>
            /// Records the value 0 with the negated flag set and the Auto rank from
            /// Sentinels.Modes.
            /// </summary>
            public void AddAuto(int scList)
            {
                maxPriority = Math.Max(maxPriority, scList);
                builder.UpdateNegated(true, scList);
                builder.Data.Set(0d, true, true, true, scList);
                builder.Data.UpdateRank(Sentinels.Modes.Auto, scList);
            }
            public void AddLength(double value, int scList)
            {
                maxPriority = Math.Max(maxPriority, scList);
                builder.Data.Set(value, true, true, true, scList);
                builder.Data.UpdateRank(0, scList);
            }
            public void AddMinimum(double value, int scList)
            {
                maxPriority = Math.Max(maxPriority, scList);
                builder.Data.UpdateLow(value, scList);
                builder.Data.UpdateRank(0, scList);
            }
            public void AddMaximum(double value, int scList)
            {
                maxPriority = Math.Max(maxPriority, scList);
                builder.Data.UpdateHigh(value, scList);
                builder.Data.UpdateRank(0, scList);
            }
            public void AddStretch(double value, int scList)
            {
                maxPriority = Math.Max(maxPriority, scList);
                builder.Data.UpdateMode(value, scList);
                builder.Data.UpdateRank(0, scList);
            }
            /// <summary>
            /// Passes its value straight through as the rank.
            /// </summary>
            public void AddCount(int value, int scList)
            {
                maxPriority = Math.Max(maxPriority, scList);
                builder.Data.UpdateRank(value, scList);
            }
            /// <summary>
            /// Changes only the negated flag, not the data.
            /// </summary>
            public void AddFlag(bool value, int scList)
            {
                maxPriority = Math.Max(maxPriority, scList);
                builder.UpdateNegated(value, scList);
            }
            /// <summary>
            /// A stackable margin always wraps the builder's result, and any explicit value is
            /// ignored.
            /// </summary>
            public Margin Create(bool stackable)
            {
                Margin ret;
                if (stackable)
                    ret = new StackedMargin(builder.Create());
                else
                {
                    // The explicit value is used only if its priority beats every Add call and it
                    // is either above priority 1 or nonzero. SetIfPriority(0, 1) with no Add calls
                    // falls back to the builder, while SetIfPriority(12, 3) after AddLength at
                    // priority 2 gives LengthMargin(12) marked proportional.
                    if (!(explicitPriority > maxPriority && (explicitPriority > 1 || explicitValue != 0)))
                    {
                        var x = builder.Create();
                        // Takes the builder's first length, marked not proportional, and counts as
                        // auto when the built result is empty.
                        ret = new LengthMargin(x.Data.GetLength(0), false, x.IsEmpty);
                    }
                    else
                        ret = new LengthMargin(explicitValue, true, false);
                }
                // Reset.
                explicitValue = 0;
                // Clearing these in both branches makes sure values from one Create call do not
                // carry over into the next.
                explicitPriority = 0;
                maxPriority = 0;
                builder.Reset();
                return ret;
            }
        }
    }
    /// <summary>
    /// A margin implemented as a stackable length.
    /// </summary>
    internal sealed class StackedMargin : Margin
    {
        /// <summary>
        /// The getter returns this same instance rather than a copy; Clone calls
        /// lengthValue.Clone() instead of sharing it.
        /// </summary>
        private Geometry lengthValue;
        public StackedMargin(Geometry lengthValue)
        {
            this.lengthValue = lengthValue;
        }
        public override Geometry Content
        {
            get
            {
                return lengthValue;
            }
            set
            {
                lengthValue = value;
            }
        }
        public override Margin Clone()
        {
            return new StackedMargin(lengthValue.Clone());
        }
    }
    /// <summary>
    /// A margin implemented as an absolute number of points.
    /// </summary>
    internal sealed class LengthMargin : Margin
    {
        private double length;

        private readonly bool proportional;
        private bool defaulted;
        /// <summary>
        /// Starts as true; only the four-argument constructor can set it to false, and IsMeasured
        /// reports it.
        /// </summary>
        private bool usable = true;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="length">Horizontal or vertical size in points.</param>
        public LengthMargin(double length, bool proportional, bool defaulted)
        {
            this.proportional = proportional;
            this.defaulted = defaulted;
            this.length = length;
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public LengthMargin(double length, bool proportional, bool defaulted, bool usable)
        {
            this.proportional = proportional;
            this.defaulted = defaulted;
            this.length = length;
            this.usable = usable;
        }
        /// <summary>
        /// Property margin length in points
        /// </summary>
        public double Length
        {
            get
            {
                return length;
            }
            set
            {
                length = value;
            }
        }
        /// <summary>
        /// Gets a value indicating whether the width is unspecified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if unspecified; otherwise, <c>false</c>.
        /// </value>
        public bool IsAuto
        {
            get
            {
                return defaulted;
            }
        }

        public bool IsMeasured
        {
            get
            {
                return usable;
            }
        }
        /// <summary>
        /// Gets a value indicating whether [is proportional].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [is proportional]; otherwise, <c>false</c>.
        /// </value>
        public bool IsStar
        {
            get
            {
                return proportional;
            }
        }
        /// <summary>
        /// The auto check comes first, so a defaulted margin prints "auto" whatever its length;
        /// otherwise the length is printed to 2 decimals, with "pt*" when proportional and "pt"
        /// when not.
        /// </summary>
        public override string ToString()
        {
            if (IsAuto)
                return "auto";
            else
                if (proportional)
                    return Dalronia.Utils.FormatDouble(length, 2) + "pt*";
                else
                    return Dalronia.Utils.FormatDouble(length, 2) + "pt";
        }
        public override Margin Clone()
        {
            // Returns a new instance, so a change to Length through a clone does not change the
            // original.
            return new LengthMargin(length, proportional, defaulted, usable);
        }
        /// <summary>
        /// LengthMargin has no builder result to expose, so both directions throw.
        /// </summary>
        public override Geometry Content
        {
            get
            {
                throw new InvalidOperationException("This is valid only for stackable margins.");
            }
            set
            {
                throw new InvalidOperationException("This is valid only for stackable margins.");
            }
        }
    }
}
