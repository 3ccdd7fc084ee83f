/*
 * Holds a cell's four side values and a collection of margins per side, and derives the border,
 * content and margin boxes that callers select by region. The side indexer and ContentValues both
 * read and write the one readonly base vector, so a change made through either is seen by both.
 * ShiftMargin moves the layout state's current run by a margin length against the left or right
 * run, and Trim moves the base values the same way against the runs it is given.
 */
using System;
using System.Collections;

using Dalronia.Collections;
using Dalronia.Publisher;

namespace Dalronia.Formatting
{
	using SideNames = Dalronia.Formatting.Layout.Direction;
	using Vector = Dalronia.Formatting.EdgeValues;
	using Extent = Dalronia.Formatting.Layout.Range;
	using BoxArea = Dalronia.Xml.Css.Region2;
	public class ContentMargins : IMutableSideValues<double>, ISideValues<double>
	{
		internal readonly Vector baseValues;
		internal readonly Layout.CellLayout owner;

		internal IMutableSideValues<Margin> marginValues;

		public ContentMargins(Layout.CellLayout owner, Vector baseValues, IMutableSideValues<Margin> marginValues)
		{
			this.owner = owner;
			this.baseValues = baseValues;
			this.marginValues = marginValues;
		}

		public Vector ContentValues
		{
			get
			{
				return baseValues;
			}
			set
			{
				// Copies the new sides into the existing vector rather than replacing the readonly
				// reference, so the getters that return baseValues see the new values. The Left
				// call carries Left and Right, and the Bottom call carries Bottom and Top.
				baseValues.SetSides(Side.Left, value[Side.Left], value[Side.Right]);
				baseValues.SetSides(Side.Bottom, 
					value[Side.Bottom], value[Side.Top]);
			}
		}

		public Vector ComputedMargins
		{
			get
			{
				// Builds a new vector on each read. A non-star length margin adds its length to
				// the base value, and a stacked margin adds its content's measured length. A star
				// margin or any other kind leaves the base value unchanged. For example, a base of
				// 10 with a non-star length margin of 4 gives 14.
				Vector result = new Vector();
				foreach (Side side in SideHelper.All)
				{
					Margin margin = MarginItems[side];
					if (margin is LengthMargin && !((LengthMargin)margin).IsStar)
						result[side] = BaseValues[side] + ((LengthMargin)margin).Length;
					else if (margin is StackedMargin)
						result[side] = BaseValues[side] + 
							margin.Content.GetLength(false, false, -1);
					else
						result[side] = BaseValues[side];
				}
				return result;
			}
		}

		/// <summary>
		/// The border box (BaseValues) and the content box (ContentValues) under the names the line
		/// metrics and the content formatter read them by.
		/// </summary>
		public IColorSource Layout
		{
			get { return BaseValues; }
		}

		public Vector Bounds
		{
			get { return ContentValues; }
		}

		public virtual IColorSource EmptyValues
		{
			get
			{
				return baseValues;
			}
		}

		public virtual void Prepare(SideMap<bool> dirty)
		{ }

		public virtual bool IsFixed
		{
			get 
			{
				return true;
			}
		}

		public virtual IColorSource BaseValues
		{
			get
			{
				return baseValues;
			}
		}

		internal IColorSource GetValues(BoxArea area)
		{
			switch (area)
			{
				case BoxArea.Border:
					return BaseValues;
				case BoxArea.Content:
					return ContentValues;
				case BoxArea.Margin:
					return ComputedMargins;
				// Any region other than border, content or margin falls through to EmptyValues;
				// here that is the base vector again, but a subclass can override it.
				default: 
					return EmptyValues;
			}
		}

		public virtual Padding GetPadding(Side side)
		{
			return Padding.Empty;
		}

		public virtual Border GetInsets(Side side)
		{
			return Border.Empty;
		}

		public IMutableSideValues<Margin> MarginItems
		{
			get
			{
				return marginValues;
			}
		}

		/// <summary>
		/// Whether the margin on the side is conditional: a stacked margin whose space is negated
		/// (it drops out at an edge, written "?"). A plain length margin (start and end) has no
		/// such space and is never conditional; its Content throws, so it is not read.
		/// </summary>
		public bool IsConditional(Side side)
		{
			StackedMargin margin = marginValues[side] as StackedMargin;
			return margin != null && margin.Content.IsNegated;
		}

		public static readonly IMutableSideValues<Padding> EmptyPaddings = 
			new SingleValue<Padding>(Padding.Empty);

		public static readonly IMutableSideValues<Border> EmptyInsets = 
			new SingleValue<Border>(Border.Empty);

		public virtual ContentMargins Clone(Layout.CellLayout newOwner)
		{
			// Builds a new instance for the new owner from Clone of the base vector and
			// Clone(true) of the margins.
			return new ContentMargins(newOwner, baseValues.Clone(), marginValues.Clone(true));
		}

		public virtual void ShiftMargin(LayoutState state, Side side)
		{
			// The unchecked cast needs a LengthMargin on this side. A star margin shifts the
			// current run against rightRun by the negative length, and any other shifts it against
			// leftRun.
			LengthMargin margin = (LengthMargin) marginValues[side];
			if (margin.IsStar)
				state.currentRun.ShiftValue(state.rightRun, -margin.Length, side);
			else
				state.currentRun.ShiftValue(state.leftRun, -margin.Length, side);
		}

		public virtual Extent BuildRunInfo(Side side, bool isStart, bool isFinal)
		{
			StackedMargin stacked = marginValues[side] as StackedMargin;
			Extent extent = new Extent();
			// Returns an empty extent unless the side holds a stacked margin with non-empty
			// content, which is appended once.
			if (stacked != null && ! stacked.Content.IsEmpty)
				extent.Append(stacked.Content, false);
			return extent;
		}

		#region IIndexedCloneable Members
		IMutableSideValues<double> IMutableSideValues<double>.Clone(bool deep)
		{
			// Cloning through this interface is refused; use Clone(newOwner), which supplies the
			// owner a copy needs.
			throw new InvalidOperationException();
		}
		#endregion

		public virtual double this[Side side]
		{
			get
			{
				return baseValues[side];
			}
			set
			{
				baseValues[side] = value;
			}
		}

		public virtual void ShiftValue(Vector reference, double amount, Side side)
		{
			baseValues.ShiftValue(reference, amount, side);
		}

		public virtual void Trim(Vector baseRun, Vector starRun, SideNames sides, bool keepBlock, bool keepInline)
		{
			if (!keepInline)
			{
				// Start and End are handled as in ShiftMargin: a star margin shifts against
				// starRun and any other against baseRun. Each of the two sides must hold a
				// LengthMargin.
				LengthMargin margin = (LengthMargin) marginValues[sides.Start];
				if (margin.IsStar)
					baseValues.ShiftValue(starRun, -margin.Length, sides.Start);
				else
					baseValues.ShiftValue(baseRun, -margin.Length, sides.Start);

				margin = (LengthMargin) marginValues[sides.End];
				if (margin.IsStar)
					baseValues.ShiftValue(starRun, -margin.Length, sides.End);
				else
					baseValues.ShiftValue(baseRun, -margin.Length, sides.End);
			}
			if (!keepBlock)
			{
				// Before and After always shift against baseRun with no star check, and they too
				// must hold LengthMargins for the casts to succeed.
				baseValues.ShiftValue(baseRun, -((LengthMargin) marginValues[sides.Before]).Length, sides.Before);
				baseValues.ShiftValue(baseRun, -((LengthMargin) marginValues[sides.After]).Length, sides.After);
			}
		}
	}
}
