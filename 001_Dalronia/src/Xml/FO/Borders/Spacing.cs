/*
 * Models a padding width that is resolved late: Create picks a variant from a ConditionalLength,
 * Init resolves its length against a context, and Width then holds the result. The base class is
 * the zero-width, absolute case shared through None. LengthSpacing carries a length that may
 * collapse when discardable, and PercentSpacing marks one as not absolute with a stricter collapse
 * rule.
 */
using FoAttribute = Dalronia.Xml.FO.IAttributeValue;
using ResolveContext = Dalronia.Xml.IContext;
namespace Dalronia.Xml.FO.Borders
{
    #region Using Directives

    using System;

    using Dalronia.Xml.FO.Attributes;
    using Dalronia.Xml.FO.Flow.Iterators;

    #endregion

    internal class Spacing
    {
        /// <summary>
        /// Width keeps its constructor value (0 when made by Create) until Init resolves
        /// lengthAttribute.
        /// </summary>
        private class LengthSpacing : Spacing
        {
            protected double width;
            protected FoAttribute lengthAttribute;

            public LengthSpacing(double width, FoAttribute lengthAttribute)
            {
                this.width = width;
                this.lengthAttribute = lengthAttribute;
            }

            public override double Width
            {
                get { return this.width; }
                set { this.width = value; }
            }

            public override Spacing Clone()
            {
                return new LengthSpacing(this.width, this.lengthAttribute);
            }

            public override bool AllowsCollapse(bool discardable)
            {
                // A discardable edge always collapses; otherwise only a zero width does.
                return discardable || Spacing.IsZeroWidth(this);
            }

            public override void Init(ResolveContext ResolverTarget)
            {
                // Resolved against the parent block's inline-progression dimension. A NaN result
                // adds a warning when the context is BlockProperties and falls back to 0, so Width
                // is never NaN after Init.
                this.width = lengthAttribute.ToLength(ResolverTarget, BlockProperties.InlineProgressionDimOfParentBlock).Value;

                if (Double.IsNaN(this.width))
                {
                    BlockProperties blockProperties = ResolverTarget as BlockProperties;
                    if (blockProperties != null)
                        blockProperties.AddWarning("Invalid padding value.");
                    this.width = 0;
                }
            }
        }

        /// <summary>
        /// Relative variant: not absolute, and it collapses only at zero width, whatever
        /// discardable says.
        /// </summary>
        private class PercentSpacing : LengthSpacing
        {
            public PercentSpacing(double width, FoAttribute lengthAttribute)
                : base(width, lengthAttribute)
            {
            }

            public override bool IsAbsolute
            {
                get
                {
                    return false;
                }
            }

            public override Spacing Clone()
            {
                return new PercentSpacing(this.width, this.lengthAttribute);
            }

            public override bool AllowsCollapse(bool discardable)
            {
                return IsZeroWidth(this);
            }
        }

        /// <summary>
        /// Returned by None and by Create for a missing length; its Width setter does nothing and
        /// Init is empty, so it always reports 0.
        /// </summary>
        private static Spacing pNone = new Spacing();

        public virtual double Width
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public static Spacing Create(ConditionalLength length)
        {
            if (length != null && length.Length != null)
            {
                // A missing Secondary or a Secondary.Type of 1 gives LengthSpacing; any other
                // Secondary gives PercentSpacing. Both start at width 0 and need Init.
                if (length.Secondary == null || length.Secondary.Type == 1)
                    return new LengthSpacing(0.0, length.Length);
                return new PercentSpacing(0.0, length.Length);
            }
            return None;
        }

        public virtual bool AllowsCollapse(bool discardable)
        {
            return true;
        }

        public virtual bool IsAbsolute
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns a fresh base instance rather than the shared None.
        /// </summary>
        public virtual Spacing Clone()
        {
            return new Spacing();
        }

        public static Spacing None
        {
            get
            {
                return pNone;
            }
        }

        public virtual void Init(ResolveContext ResolverTarget)
        {
        }

        public static bool IsZeroWidth(Spacing spacing)
        {
            // Exact comparison, so any nonzero resolved width counts as non-zero.
            return spacing.Width == 0;
        }
    }
}
