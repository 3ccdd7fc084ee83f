using System;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Drawing.Layout
{
	/// <summary>
	/// A destination given by a page and a view of it (the PDF explicit destinations: /XYZ left top
	/// zoom, /Fit, /FitH top, /FitV left, /FitR left bottom right top, /FitB, /FitBH top, /FitBV
	/// left). The coordinates a view does not use are NaN. DrawingElementCollection pools equal
	/// destinations, so two are equal when page, view and every coordinate are.
	/// </summary>
	public class ExplicitDestination : ShapeBase, IEquatable<ExplicitDestination>
	{
		private readonly FitType fit;
		private readonly Page page;
		private readonly double left;
		private readonly double bottom;
		private readonly double right;
		private readonly double top;
		private readonly double zoom;

		public ExplicitDestination(FitType fit, Page page, double left, double bottom, double right, double top, double zoom)
		{
			this.fit = fit;
			this.page = page;
			this.left = left;
			this.bottom = bottom;
			this.right = right;
			this.top = top;
			this.zoom = zoom;
		}

		public FitType Fit
		{
			get { return fit; }
		}

		public Page Page
		{
			get { return page; }
		}

		public double Left
		{
			get { return left; }
		}

		public double Bottom
		{
			get { return bottom; }
		}

		public double Right
		{
			get { return right; }
		}

		public double Top
		{
			get { return top; }
		}

		public double Zoom
		{
			get { return zoom; }
		}

		/// <summary>
		/// Coordinates compare with Equals, so two NaN (unused) coordinates are equal.
		/// </summary>
		public bool Equals(ExplicitDestination other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}
			return ReferenceEquals(page, other.page) && fit == other.fit
				&& left.Equals(other.left) && bottom.Equals(other.bottom)
				&& right.Equals(other.right) && top.Equals(other.top) && zoom.Equals(other.zoom);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ExplicitDestination);
		}

		public override int GetHashCode()
		{
			return (page == null ? 0 : page.GetHashCode()) ^ (int)fit ^ left.GetHashCode() ^ bottom.GetHashCode()
				^ right.GetHashCode() ^ top.GetHashCode() ^ zoom.GetHashCode();
		}

		/// <summary>The PDF view of the page.</summary>
		public enum FitType
		{
			Xyz,
			Fit,
			FitH,
			FitV,
			FitR,
			FitB,
			FitBH,
			FitBV
		}
	}
}
