/*
 * Bit set: Before and After combine to 3.
 */
using System;

namespace Dalronia.Xml.PageLayout.Elements
{
	[Flags]
	internal enum BreakPosition
	{
		Before = 0x1,
		After = 0x2,
	}
}
