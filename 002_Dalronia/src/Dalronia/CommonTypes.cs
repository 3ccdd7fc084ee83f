/*
 * Declares the enums, delegates and small interfaces shared across the library: side and alignment
 * bit sets, box geometry, state scopes and publisher callbacks. Side, Alignment2, Anchor, Axis and
 * Edges use one bit layout, so their values can be compared and combined.
 */
using System;

namespace Dalronia
{
	internal enum Direction
	{
		/// <summary>
		/// Values run 0 to 3 in Side's order but without its bit values, so a cast between the two
		/// does not map Left to Left.
		/// </summary>
		Left,
		Bottom,
		Right,
		Top
	}

	/// <summary>
	/// Adds a typed Clone beside the untyped one. Both take no arguments, so an implementer must
	/// implement at least one of them explicitly.
	/// </summary>
	internal interface ICloneable<T> : ICloneable
		where T : class
	{
		T Clone();
	}

	public interface IXmlPersistable
	{
		void WriteXml(System.Xml.XmlWriter writer);
		void ReadXml(System.Xml.XmlReader reader);
	}

	public delegate void StyleSetHandler(string srcType, string destType, double scale);

	public delegate void PairedValueHandler(string name, double first, double second);
	
	/// <summary>
	/// Differs from PublisherCallback only in taking a LogLevel instead of a LogSeverity.
	/// </summary>
	public delegate void PublisherEventHandler(Dalronia.Publisher.Events.LogLevel level, string message, object data);

	public enum Side
	{
		/// <summary>
		/// Each side is a single bit, so sides can be combined and tested as masks. Alignment2,
		/// Axis and Edges reuse these four values.
		/// </summary>
		Left = 1,
		Bottom = 2,
		Right = 4,
		Top = 8
	}

	internal interface ILineRenderer
	{
		void DrawLine(Vector start, Vector end, double scale);
	}

	internal enum Justification
	{
		Unspecified,
		Centered,
		Justified,
		Leading,
		Trailing,
		Distributed,
		Scaled,
		Stretched
	}

	internal enum CollectionAction
	{
		Replace, Add, Remove,
		Move, Clear
	}


	public interface ISideValues<T>
	{
		T this[Side side] { get; }
	}

	public interface IMutableSideValues<T> : ISideValues<T>
	{
		/// <summary>
		/// Hides the read-only indexer with one that adds a setter.
		/// </summary>
		new T this[Side side] { get; set; }
		IMutableSideValues<T> Clone(bool deep);
	}

	public interface IBoxGeometry
	{
		double InnerLeft { get; }
		double InnerTop { get; }
		double InnerRight { get; }
		double InnerBottom { get; }
		double OuterLeft { get; }
		double OuterTop { get; }
		double OuterRight { get; }
		double OuterBottom { get; }
		BoundingBox BBox { get; }
		IBoxGeometry WithBounds(double left, double bottom, double right, double top);
	}

	///<summary>
	///Интерфейс без параметризации
	///</summary>
	public interface IStateScope : IDisposable
	{
		void Push();
		void Pop();
		int Depth { get; }
	}

	public delegate void PublisherCallback(Dalronia.Publisher.Events.LogSeverity level, string message, object data);

	public enum BlendMode
	{
		Normal, Multiply, Transparent
	}

	[Flags]
	internal enum Alignment2
	{
		None = 0x0000,
		Left = 0x0001,
		Bottom = 0x0002,
		Right = 0x0004,
		Top = 0x0008,
		/// <summary>
		/// Horizontal is 0x05 and Vertical is 0x0A. Fill, 0x0F, sets all four side bits, while the
		/// anchor bits from 0x10 upward sit above them.
		/// </summary>
		Horizontal = Left | Right,
		Vertical = Bottom | Top,
		Fill = Left | Bottom | Right | Top,
		Middle = 0x0010,
		Center = 0x0020,
		Start = 0x0040,
		End = 0x0080,
		StartEnd = Start | End,
		MiddleCenter = Middle | Center,
		Inner = StartEnd | MiddleCenter
	}

	internal enum Anchor
	{
		/// <summary>
		/// These are the same bits as Alignment2's Start, End, Middle and Center.
		/// </summary>
		Start = 0x40,		//left / bottom
		End = 0x80,			//right / top
		Middle = 0x10,
		Center = 0x20
	}

	internal enum Axis
	{
		/// <summary>
		/// Each axis is the pair of Side bits along it; for example, Vertical 0x0A is Bottom plus
		/// Top.
		/// </summary>
		Vertical = 0x02 | 0x08,
		Horizontal = 0x01 | 0x04
	}

	internal enum Edges
	{
		/// <summary>
		/// Each edge holds every Side bit except its opposite's; for example Left = 0x01|0x02|0x08 = 11,
		/// which is 0x0F without Right's bit 0x04.
		/// </summary>
		Left = 0x01 | 0x02 | 0x08,
		Bottom = 0x01 | 0x02 | 0x04,
		Right = 0x02 | 0x04 | 0x08,
		Top = 0x01 | 0x04 | 0x08,
		Fill = 0x0F
	}

}
