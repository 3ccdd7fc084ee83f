namespace Dalronia.Formatting.Layout
{
	internal enum ContentKind
	{
		Unknown = -1,

		Text,

		Image,

		Inline,

		Block2,

		Container,

		Group,

		LineBreak,

		Placeholder,

		Block,

		Page,

		Frame,

		Ancestor,

		Cell,

		Tab,

		Section,

		None,

		Word,

		Run,

		Root,

		/// <summary>
		/// A kind no descriptor builds (FormatNode.Place puts the leading content space of a Text
		/// box before it).
		/// </summary>
		Single,
	}

	internal enum TextAlignmentKind
	{
		/// <summary>No alignment.</summary>
		None,

		/// <summary>Bidirectional alignment.</summary>
		Bidirectional,

		/// <summary>Explicit alignment.</summary>
		Explicit,
	}

	internal enum LayoutProperty
	{
		Default,

		BlockStart,

		LineShift,

		LineAlignment,

		TextAlign,

		TextIndent,

		LineHeight,

		WordSpacing,

		LetterSpacing,

		FontSize,

		FontFamily,

		FontStyle,

		FontWeight,

		Color,

		Background,

		MarginTop,

		MarginBottom,

		MarginStart,

		MarginEnd,

		Padding,

		BorderLines,

		BorderColor,

		BorderWidth,

		TextRun,

		Hyphenation,

		Language,

		Width,

		Height,

		MinWidth,

		MinHeight,

		MaxWidth,

		MaxHeight,

		KeepTogether,

		KeepWithNext,

		KeepWithPrevious,

		BreakBefore,

		BreakAfter,

		Orphans,

		Widows,

		Overflow,

		Float,

		Position,

		Visibility,

		ZIndex,

		Clear,
	}
}
