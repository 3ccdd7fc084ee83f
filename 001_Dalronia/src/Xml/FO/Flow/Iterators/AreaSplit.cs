/*
 * Describes a split of a box between two areas, with an order value. Next asks that box to perform
 * the split and wraps the resulting area in a new split that starts from the box.
 */
using System;

namespace Dalronia.Xml.FO.Flow.Iterators
{

	/// <summary>
	/// Split у блока
	/// </summary>
	internal class AreaSplit : Split
	{
		protected AreaBase firstArea;
		protected AreaBase secondArea;

		
		
		public static AreaSplit Create( AreaBase first, AreaBase second, AreaBase box, int order )
		{
			AreaSplit split = new AreaSplit();
			split.Box = box;
			split.firstArea = first;
			split.secondArea = second;
			split.SplitOrder = order;
			return split;
		}
		private AreaSplit() : base( null )
		{
		}
		
		
		/// <summary>
		/// The base argument is the parent of first. It is null when first is null or its parent is
		/// not an AreaBase.
		/// </summary>
		public AreaSplit( AreaBase first, AreaBase second, int order ) : base( first == null ? null : first.Parent as AreaBase )
		{
			firstArea = first;
			secondArea = second;
			SplitOrder = order;
		}	


		/// <summary>
		/// Returns null when no box is set.
		/// </summary>
		public override Split Next()
		{	

			if ( Box != null )
			{
				AreaBase area = Box.Split( firstArea, secondArea, SplitOrder );
				return new AreaSplit( Box, area, SplitOrder );
			}
			return null;
		}

		public AreaBase FirstArea
		{
			get
			{
				return firstArea;
			}
		}

		public AreaBase SecondArea
		{
			get
			{
				return secondArea;
			}
		}
	}
}
