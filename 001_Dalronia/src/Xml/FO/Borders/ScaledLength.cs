/*
 * Holds a length taken from a font's metric box for a given text direction, multiplied by a scale
 * factor, and resolves which such length an element gets from an attribute value and an inherited
 * length. The public constructors either build a new box from the metrics, key and direction, or
 * reuse the box, metrics and key of another length with a new factor. Length and the indexer both
 * read the box and multiply by the factor. Resolve picks by attribute type between building a
 * fresh length, returning or rescaling the inherited one, or parsing an alignment.
 */
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using System;
using Dalronia.Core;
using Dalronia.Drawing.Fonts;
using Dalronia.Xml.FO.Attributes;

namespace Dalronia.Xml.FO.Borders
{
    #region + Length

	internal class ScaledLength
	{
        protected MetricKey direction;
        protected TextDirection context;
        protected IFontMetrics source;
        protected Double factor;
        protected PlacedBox axisValues;
        
		/// <summary>
		/// Leaves all fields at their defaults; a subclass built this way sets what it needs
		/// itself, as EdgeOffsets does for the key.
		/// </summary>
		protected ScaledLength()
		{
        }

		public ScaledLength(TextDirection textDirection, IFontMetrics metrics, MetricKey key, Double scale)
		{
			this.context = textDirection;
			this.source = metrics;
			this.direction = key;
			this.factor = scale;
            this.axisValues = new PlacedBox(metrics, key, textDirection);
		}

        public ScaledLength(ScaledLength other, Double scale)
        {
            this.context = other.Context;
            this.source = other.Source;
            this.direction = other.Direction;
            this.factor = scale;
            this.axisValues = other.axisValues;
        }
        public MetricKey Direction
        {
            get
            {
                return this.direction;
            }
        }
		public TextDirection Context
		{
			get
			{
				return this.context;
			}
		}
        public IFontMetrics Source
        {
            get
            {
                return this.source;
            }
        }
        public Double Factor
        {
            get
            {
                return this.factor;
            }
        }
		public virtual Double Length
		{
			get
			{
                // The box offset times the factor; an offset of 8 with factor 1.5 gives 12.
                return this.axisValues.Offset * this.factor;
			}
		}

        public virtual Double this[MetricKey key]
        {
            get
            {
                return this.axisValues[key] * this.factor;
            }
        }
		
		/// <summary>
		/// Returns null when no attribute is given. For type 1 with reset set, a fresh length is
		/// built. Otherwise, when angle and direction match the inherited context, the inherited
		/// length comes back as is if forceNew is false, or rescaled if it is true. When they
		/// differ, a new length is built from the inherited metrics and key.
		/// </summary>
		public static ScaledLength Resolve(IAttributeValue attribute, ScaledLength inherited, IFontMetrics metrics, TextDirection textDirection, Double scale, BaselineMode mode, Boolean reset, Boolean forceNew)
		{
			if (attribute != null)
			{
				if (attribute.Type == 1)
				{
					if (reset)
					{
                        MetricKey key;
                        // With mode -1 the key depends only on whether the direction is opposed;
                        // any other mode lets the metrics pick the box for that mode and the flip
                        // state.
                        if (mode == (BaselineMode)(-1))
                        {
                            key = textDirection.IsOpposed ? (MetricKey)0 : (MetricKey)4;
                        }
                        else
                        {
                            key = metrics.GetBox(mode, textDirection.IsFlipped);
                        }
						return new ScaledLength(textDirection, metrics, key, scale);
					}

					if (!forceNew)
					{
						if (textDirection.Angle == inherited.Context.Angle)
						{
							if (textDirection.Direction == inherited.Context.Direction)
							{
								return inherited;
							}
						}
					}

					if (textDirection.Angle == inherited.Context.Angle && textDirection.Direction == inherited.Context.Direction)
					{
						return new ScaledLength(inherited, scale);
					}
					return new ScaledLength(textDirection, inherited.Source, inherited.Direction, scale);
				}
				if (attribute.Type == 17)
				{
					var key = metrics.GetBox(mode, textDirection.IsFlipped);
					return new ScaledLength(textDirection, metrics, key, scale);
				}
				if (attribute.Type == 18)
				{
					return inherited;
				}
				if (attribute.Type == 19)
				{
					return new ScaledLength(inherited, scale);
				}
				// Any other type is parsed as an alignment, whose key feeds a fresh length on the
				// current metrics.
				return new ScaledLength(textDirection, metrics, AlignmentParser.ToVerticalAlignment(attribute), scale);
			}

			return null;
		}
	}
    #endregion + Length
}
