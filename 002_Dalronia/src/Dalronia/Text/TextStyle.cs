namespace Dalronia.Text
{
	using System;
	using Dalronia.Fonts;
	using BoxFrame = Dalronia.TextData.SimpleFuzzy;
	using Bounds = Dalronia.Text.CharacterGroup;

	/// <summary>
	/// این کلاس اطلاعات مورد نیاز برای ایجاد و مدیریت فونت ها و ویژگی های آن ها
	/// را فراهم می کند و با استفاده از مکانیزم ارث بری مقدار های آن را از نودها و یا اتریبیوت ها می گیرد.
	/// مسئول کلاس است که مقدار های تغییریافته را به درستی بازگرداند.
	/// </summary>
	internal partial class TextStyle : IEquatable<TextStyle>
	{
		private TextAlignment2 variant;
		private TextDirection width;
		private bool isFlagged;
		private TextDecoration decoration;
		private readonly FontDescriptor fontDescriptor;
		private readonly BoxFrame layoutData;
		private bool hasOutline;
		private Bounds paint;
		private TextFlags flags;
		/// <summary>
		/// NaN marks that no explicit length is set. Equals compares it with double.Equals, so two
		/// NaN values count as equal.
		/// </summary>
		private double explicitLength = double.NaN;
		private bool isSynthetic = true;
		private double fontSize;

		private TextStyle(BoxFrame layoutData, FontDescriptor fontDescriptor)
		{
			this.layoutData = layoutData;
			this.fontDescriptor = fontDescriptor;
		}

		/// <param name="fontSize">برای زمانی که یک فونت جدید می سازید باید این مقدار را ست کنید.</param>
		public TextStyle(FontDescriptor fontDescriptor, double fontSize)
		{
			this.fontDescriptor = fontDescriptor;
			this.fontSize = fontSize;
		}

		/// <summary>
		/// Copies every value field from the source but takes the layout and font objects given by
		/// the caller. This is how a builder's state becomes a separate style.
		/// </summary>
		private TextStyle(TextStyle previousStyle, BoxFrame layoutData, FontDescriptor fontDescriptor)
		{
			this.variant = previousStyle.variant;
			this.width = previousStyle.width;
			this.isFlagged = previousStyle.isFlagged;
			this.decoration = previousStyle.decoration;
			this.fontDescriptor = fontDescriptor;
			this.fontSize = previousStyle.fontSize;
			this.explicitLength = previousStyle.explicitLength;
			this.isSynthetic = previousStyle.isSynthetic;
			this.hasOutline = previousStyle.hasOutline;
			this.layoutData = layoutData;
			this.paint = previousStyle.paint;
			this.flags = previousStyle.flags;
		}

		public FontDescriptor FontDescriptor
		{
			get { return fontDescriptor; }
		}

		public Bounds Paint
		{
			get { return paint; }
		}

		public BoxFrame LayoutData
		{
			get { return layoutData; }
		}

		public TextAlignment2 Variant
		{
			get { return variant; }
		}

		public TextDecoration Decoration
		{
			get { return decoration; }
		}

		public TextDirection Width
		{
			get { return width; }
		}

		public bool HasOutline
		{
			get { return hasOutline; }
		}

		public double FontSize
		{
			get { return fontSize; }
			set { fontSize = value; }
		}

		public double ExplicitLength
		{
			get { return explicitLength; }
		}

		public bool IsSynthetic
		{
			get { return isSynthetic; }
		}

		public bool IsFlagged
		{
			get { return isFlagged; }
		}

		public TextFlags Flags
		{
			get { return flags; }
		}

		/// <summary>
		/// True when the text of a positioned box is laid out at a fixed place, so the box may still
		/// break (the FO box's Prepare); nothing sets it yet, so positioned boxes do not break.
		/// </summary>
		public bool IsFixed { get; set; }

		public bool Equals(TextStyle other)
		{
			if (ReferenceEquals(null, other))
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}
			// Paint is compared by reference, and the other reference members by value. Two styles
			// are only equal, and so only pooled together, when they share the same Bounds
			// instance.
			return other.variant == variant && other.width == width && other.isFlagged == isFlagged && other.decoration == decoration && Utils.Equals(other.fontDescriptor, fontDescriptor) && other.fontSize == fontSize && other.explicitLength.Equals(explicitLength) && other.isSynthetic == isSynthetic && other.hasOutline == hasOutline && Utils.Equals(other.layoutData, layoutData) && ReferenceEquals(paint, other.paint) && flags == other.flags;
		}

		public override bool Equals(object other)
		{
			if (ReferenceEquals(null, other))
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}
			return Equals(other as TextStyle);
		}

		/// <summary>
		/// Paint is left out of the hash. Styles that differ only in paint still land in the same
		/// bucket, and Equals tells them apart.
		/// </summary>
		public override int GetHashCode()
		{
			int result = (int) variant;
			result = (result * 397) ^ (int) width;
			result = (result * 397) ^ (isFlagged ? 1 : 0);
			result = (result * 397) ^ (int) decoration;
			result = (result * 397) ^ (fontDescriptor != null ? fontDescriptor.GetHashCode() : 0);
			result = (result * 397) ^ fontSize.GetHashCode();
			result = (result * 397) ^ explicitLength.GetHashCode();
			result = (result * 397) ^ (isSynthetic ? 1 : 0);
			result = (result * 397) ^ (hasOutline ? 1 : 0);
			result = (result * 397) ^ (layoutData != null ? layoutData.GetHashCode() : 0);
			result = (result * 397) ^ (int) flags;
			return result;
		}
	}
}
