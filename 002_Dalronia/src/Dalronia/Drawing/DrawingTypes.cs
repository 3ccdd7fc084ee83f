/*
 * Declares drawing contracts: an image resource with point and pixel sizes, stroke caps and joins,
 * stroke-and-fill flags, and a generic path pipeline. A path effect or an effect host replays its
 * path into an IPathSink<T>. It does this either directly or through an IValueMapper that turns
 * each T value into a U, with one mapping per command kind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace Dalronia.Drawing
{
	internal enum ContentKind
	{
		Text,
		Graphic
	}

	public interface IImageResource : IStateScope, IDisposable
	{
		double Width { get; }
		double Height { get; }
		/// <summary>The bitmap's size in pixels (the writers' downsampling resolution is pixels * 72 / size in points).</summary>
		int PixelWidth { get; }
		int PixelHeight { get; }
		double DpiX { get; }
		double DpiY { get; }
		void Resize(int width, int height);
		void Flush();
		Image ToImage();

		Stream Stream { get; }
		ImageFormat Format { get; }
		string BaseURI { get; }

		void Save(Stream stream);
	}

	public enum LineCap2
	{
		Butt,
		Round,
		Square
	}

	[Flags]
	internal enum PaintMode
	{
		None = 0x00,
		Stroke = 0x01,
		Fill = 0x02,
		/// <summary>
		/// This combines both bits, giving value 3, so a test for Stroke or Fill alone also matches
		/// it.
		/// </summary>
		StrokeAndFill = Stroke | Fill
	}

	public enum LineJoin2
	{
		Miter,
		Round,
		Bevel
	}


	internal interface IPathEffect<T>
	{
		void Apply(IPathSink<T> builder);
		/// <summary>
		/// The generic overload lets one path be emitted into a sink that uses another coordinate
		/// type.
		/// </summary>
		void Apply<U>(IPathSink<U> builder, IValueMapper<T, U> converter);
	}

	internal interface IEffectHost<T>
	{
		IEnumerable<IPathEffect<T>> Effects { get; }

		void Apply(IPathSink<T> builder);
		void Apply<U>(IPathSink<U> builder, IValueMapper<T, U> converter);
	}

	internal interface IPathSink<T>
	{
		void MoveTo(T x, T y);
		void LineTo(T x, T y);
		void Rect(T x, T y, T width, T height);
		void RoundedRect(T x, T y, T width, T height, T rx, T ry);
		void Circle(T x, T y, T r);
		void Arc(T x, T y, T r, T sa, T ea, bool cw);
		void Ellipse(T x, T y, T rx, T ry);
		void EllipticArc(T x, T y, T rx, T ry, T sa, T ea, bool cw);
		void ArcTo(T c1x, T c1y, T c2x, T c2y, T rx, T ry, T rot, bool largeArc, bool sweep);
		void CurveTo(T c1x, T c1y, T c2x, T c2y, T x, T y);
		void QuadTo(T qx1, T qy1, T x, T y);
		void ClosePath();
		void EndPath();
		T MaxX { get; set; }
		T MaxY { get; set; }
		T MinX { get; set; }
		T MinY { get; set; }
	}

	internal interface IValueMapper<Ti, To>
	{
		/// <summary>
		/// There is one method per command kind, so a converter can treat curve control points
		/// apart from move targets. MapFlag converts a bool argument instead of a coordinate.
		/// </summary>
		To MapMoveTo(Ti d);
		To MapLineTo(Ti d);
		To MapCurveTo(Ti d);
		To MapArcTo(Ti d);
		To MapQuadTo(Ti d);
		To MapClose(Ti d);
		bool MapFlag(bool b);
	}
}
