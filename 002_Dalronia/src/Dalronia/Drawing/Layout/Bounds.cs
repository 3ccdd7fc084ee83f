/*
 * Holds an immutable box placed on a page: four edge coordinates, a rotation angle and one of
 * eight compass anchors, set once by the internal constructor and read through properties, with
 * value equality over all of these.
 */
using System;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Drawing.Layout { public class Bounds : ShapeBase, IEquatable<Bounds> {

	/// <summary>
	/// The anchors run clockwise from NorthWest, alternating corners and edge midpoints.
	/// </summary>
	public enum Anchor {
		NorthWest = 0,
		North = 1, 
		NorthEast = 2,
		East = 3,
		
		SouthEast = 4,
		South = 5, 
		SouthWest = 6,
		West = 7,
	}
	
	
	private readonly Page page;
	
	
	private readonly double left, top, bottom, right, rotation;
	private readonly Anchor flags;
	
	
	/// <summary>
	/// Arguments come as left, bottom, right, top, then rotation, so callers pass bottom before
	/// right and top.
	/// </summary>
	internal Bounds(Anchor f, Page p, double l, double b, double r, double t, double i) {
		flags = f;
		page = p;
		
		left = l;
		top = t;
		bottom = b;
		right = r;
		
		rotation = i;
	}
	
	
	public Page Content {
		get { return page; }
	}
	
	
	public double Left {
		get { return left; }
	}
	
	public double Top {
		get { return top; }
	}
	
	public double Bottom {
		get { return bottom; }
	}
	
	public double Right {
		get { return right; }
	}
	

	public double Angle {
		get { return rotation; }
	}
	
	
	public Anchor Alignment {
		get { return flags; }
	}
	
	
	public bool Equals(Bounds that) {
		
		if (ReferenceEquals(that, null)) 
			return false;
		
		if (ReferenceEquals(that, this)) 
			return true;
		
		
		// double.Equals treats NaN as equal to NaN, so boxes with the same unset coordinates still
		// compare equal.
		if (Object.Equals(page, that.page) && left.Equals(that.left) && right.Equals(that.right) && top.Equals(that.top) && bottom.Equals(that.bottom) && rotation.Equals(that.rotation) && flags.Equals(that.flags)) 
			return true;
		
		return false;
	}

	public override bool Equals(Object that) {
		return Equals(that as Bounds);
	}
		
	public override int GetHashCode() {
		// Rotation is left out of the hash; equal boxes still agree on every hashed field.
		return page.GetHashCode() ^ left.GetHashCode() ^ right.GetHashCode() ^ top.GetHashCode() ^ bottom.GetHashCode() ^ flags.GetHashCode();
	}
	
	
	public override string ToString() {
		return string.Format("{0} {1} {2} {3} {4} {5} {6}", page, flags, ToString(left), ToString(bottom), ToString(right), ToString(top), ToString(rotation));
	}
	
	private static string ToString(double n) {
		// An unset (NaN) coordinate prints as nothing rather than as "NaN".
		if (double.IsNaN(n)) {
			return string.Empty;
		}
		
		return StringFormatter.Format(" {0}", n);
	}
	
} }
