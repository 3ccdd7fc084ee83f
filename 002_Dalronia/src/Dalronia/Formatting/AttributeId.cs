namespace Dalronia.Formatting
{
	/// <summary>
	/// The codes of the border properties that Border.BorderParser switches on: the codes their
	/// names are registered with in Dalronia.Xml.Styles.PropertyRegistry, whose properties the
	/// XSL-FO schema adds. A side's length and orientation are its width's .length and
	/// .conditionality components.
	/// </summary>
	internal static class AttributeId
	{
		/// <summary>border</summary>
		public const int border = 78;
		/// <summary>border-after</summary>
		public const int border_after = 5003;
		/// <summary>border-after-color</summary>
		public const int border_after_color = 79;
		/// <summary>border-after-width.length</summary>
		public const int border_after_length = 84;
		/// <summary>border-after-width.conditionality</summary>
		public const int border_after_orientation = 83;
		/// <summary>border-after-style</summary>
		public const int border_after_style = 81;
		/// <summary>border-after-width</summary>
		public const int border_after_width = 82;
		/// <summary>border-before</summary>
		public const int border_before = 5002;
		/// <summary>border-before-color</summary>
		public const int border_before_color = 85;
		/// <summary>border-before-width.length</summary>
		public const int border_before_length = 90;
		/// <summary>border-before-width.conditionality</summary>
		public const int border_before_orientation = 89;
		/// <summary>border-before-style</summary>
		public const int border_before_style = 87;
		/// <summary>border-before-width</summary>
		public const int border_before_width = 88;
		/// <summary>border-bottom</summary>
		public const int border_bottom = 91;
		/// <summary>border-bottom-color</summary>
		public const int border_bottom_color = 92;
		/// <summary>border-bottom-style</summary>
		public const int border_bottom_style = 93;
		/// <summary>border-bottom-width</summary>
		public const int border_bottom_width = 94;
		/// <summary>border-color</summary>
		public const int border_color = 96;
		/// <summary>border-end</summary>
		public const int border_end = 5001;
		/// <summary>border-end-color</summary>
		public const int border_end_color = 97;
		/// <summary>border-end-width.length</summary>
		public const int border_end_length = 102;
		/// <summary>border-end-width.conditionality</summary>
		public const int border_end_orientation = 101;
		/// <summary>border-end-style</summary>
		public const int border_end_style = 99;
		/// <summary>border-end-width</summary>
		public const int border_end_width = 100;
		/// <summary>border-left</summary>
		public const int border_left = 103;
		/// <summary>border-left-color</summary>
		public const int border_left_color = 104;
		/// <summary>border-left-style</summary>
		public const int border_left_style = 105;
		/// <summary>border-left-width</summary>
		public const int border_left_width = 106;
		/// <summary>border-right</summary>
		public const int border_right = 107;
		/// <summary>border-right-color</summary>
		public const int border_right_color = 108;
		/// <summary>border-right-style</summary>
		public const int border_right_style = 109;
		/// <summary>border-right-width</summary>
		public const int border_right_width = 110;
		/// <summary>border-start</summary>
		public const int border_start = 5000;
		/// <summary>border-start-color</summary>
		public const int border_start_color = 115;
		/// <summary>border-start-width.length</summary>
		public const int border_start_length = 120;
		/// <summary>border-start-width.conditionality</summary>
		public const int border_start_orientation = 119;
		/// <summary>border-start-style</summary>
		public const int border_start_style = 117;
		/// <summary>border-start-width</summary>
		public const int border_start_width = 118;
		/// <summary>border-style</summary>
		public const int border_style = 121;
		/// <summary>border-top</summary>
		public const int border_top = 122;
		/// <summary>border-top-color</summary>
		public const int border_top_color = 123;
		/// <summary>border-top-style</summary>
		public const int border_top_style = 124;
		/// <summary>border-top-width</summary>
		public const int border_top_width = 125;
		/// <summary>border-width</summary>
		public const int border_width = 126;
	}
}
