using System;

using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Layout.Formatting;
using Dalronia.Formatting.Uris;

namespace Dalronia.Formatting.Uris
{
	/// <summary>
	/// Describes the style of the font.
	/// </summary>
	[Flags]
	public enum FontStyleKind
	{
		/// <summary>
		/// Regular font.
		/// </summary>
		Regular,		// 0
		/// <summary>
		/// Bold.
		/// </summary>
		Bold,			// 1
		/// <summary>
		/// Italic.
		/// </summary>
		Italic,			// 2
		/// <summary>
		/// Italic bold.
		/// </summary>
		BoldItalic		// 3
	}
}
