/*
 * Reuses MetricsTable's storage for vertical data: advance heights live in advanceWidths, top
 * bearings in leftSideBearings, and GetHeight just calls GetWidth.
 */
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Fonts
{
	internal class VerticalMetricsTable : MetricsTable
	{

		public VerticalMetricsTable(Stream stream, int metricsCount, int glyphCount)
			: base(stream, metricsCount, glyphCount)
		{
		}

		public int GetHeight(int glyphIndex)
		{
			return GetWidth(glyphIndex);
		}

		[CffMember]
		public List<int> AdvanceHeights
		{
			get { return advanceWidths; }
		}

		[CffMember]
		public List<int> TopBearings
		{
			get { return leftSideBearings; }
		}

	}

}
