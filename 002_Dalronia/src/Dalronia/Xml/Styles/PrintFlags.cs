using System;

namespace Dalronia.Xml.Styles
{
	/// <summary>
	/// The CSS media types a rule applies to (@media, media attributes); All is every type.
	/// </summary>
	[Flags]
	public enum PrintFlags
	{
		Aural = 0x001,
		Braille = 0x002,
		Embossed = 0x004,
		Handheld = 0x008,
		Print = 0x010,
		Projection = 0x020,
		Screen = 0x040,
		Speech = 0x080,
		Tty = 0x100,
		Tv = 0x200,
		All = 0x3ff
	}
}
