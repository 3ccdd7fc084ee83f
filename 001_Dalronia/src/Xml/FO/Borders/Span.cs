/*
 * Carries a start, an end and a length together with the formatting element they belong to, as a
 * plain value type.
 */
using System;
using Dalronia.Core;
using Dalronia.Xml.FO.Formatting.Elements;
namespace Dalronia.Xml.FO.Borders
{
	internal struct Span
	{
		public double Start;
		public double End;
		public double Length;
		public FoElement Element;
		public Span(double start, double end, double length, FoElement element)
		{
			this.Start = start;
			this.End = end;
			this.Length = length;
			this.Element = element;
		}
	}
}
