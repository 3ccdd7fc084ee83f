namespace Dalronia.Fonts
{
	/// <summary>
	/// The key that fonts of one job are merged by (PublishingContext.CacheFonts): two loaded
	/// fonts get equal keys when the fonts are equal (the same face of the same source, or the
	/// same synthesized style of it), so the first font seen stands for both.
	/// </summary>
	public sealed class FontKey
	{
		private readonly Font font;

		public FontKey(Font font)
		{
			this.font = font;
		}

		public Font Font
		{
			get { return font; }
		}

		public override bool Equals(object obj)
		{
			FontKey other = obj as FontKey;
			return other != null && font.Equals(other.font);
		}

		public override int GetHashCode()
		{
			return font.GetHashCode();
		}
	}
}
