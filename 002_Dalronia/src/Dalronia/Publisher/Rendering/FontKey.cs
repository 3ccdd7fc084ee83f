namespace Dalronia.Fonts
{
	/// <summary>
	/// A font's glyph selector (Font.Glyphs2): the key PublishingContext.CacheFonts merges fonts by.
	/// Two keys are equal when their fonts are equal by Font.Equals (named fonts by name, the others
	/// by kind and source), so text runs that use separately loaded copies of one font are pointed
	/// at the first copy and its glyphs are written once.
	/// </summary>
	public sealed class FontKey
	{
		private readonly Font font;

		public FontKey(Font font)
		{
			this.font = font;
		}

		public override bool Equals(object obj)
		{
			FontKey other = obj as FontKey;
			if (other == null)
			{
				return false;
			}
			return ReferenceEquals(font, other.font) || font.Equals(other.font);
		}

		public override int GetHashCode()
		{
			return font.GetHashCode();
		}
	}
}
