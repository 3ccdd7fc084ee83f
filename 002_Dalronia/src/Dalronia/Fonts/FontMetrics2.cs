/*
 * Extends a font descriptor, with Helvetica at weight 400 and size 100, with settable font
 * metrics: stem widths, cap and x heights, ascent and descent, bounding box, average and maximum
 * widths, and flags. It also holds the widths string, the font file reference, encoding, Unicode
 * range and Panose values. The class only stores these values and does no calculations or checks,
 * so callers must keep the units and ranges consistent.
 */
using System;
using System.Text;

namespace Dalronia.Fonts {
	internal class FontMetrics2: FontDescriptor {
		#region fields

		private string widths;
		private int flags;
		private int leading;
		private string fontFile;
		private double stemV;
		private double stemH;
		private double missingWidth;
		private double capHeight;
		private double xHeight;
		private double ascent;
		private double descent;
		private System.Drawing.Rectangle bbox;
		private string encoding;
		private double averageWidth;
		private double maxWidth;
		private double xMin;
		private double yMin;
		/// <summary>
		/// The default range is written in U+ notation and covers every value from 0 to 7FFFFFFF.
		/// </summary>
		private string charset = "U+0-7FFFFFFF";
		/// <summary>
		/// Ten Panose values start at zero. The getter returns the array itself, so callers can
		/// change it in place, and the setter replaces it without checking the length.
		/// </summary>
		private int[] panose = new int[10];

		#endregion

		#region Contructors

		public FontMetrics2(): base(new FontFamilyList("Helvetica"), 400, FontStyle.Normal, 100, FontSmoothing.Normal, FontFamilyKind.Normal, false) {
		}

		#endregion

		#region properties

		/// <summary>
		/// Диапазоны Юникода
		/// </summary>
		public string UnicodeRange {
			get { return charset; }
			set { charset = value; }
		}

		/// <summary>
		/// Определяет ширину символов
		/// </summary>
		public string Widths {
			get { return widths; }
			set { widths = value; }
		}

		public int Flags {
			get { return flags; }
			set { flags = value; }
		}

		public int Leading {
			get { return leading; }
			set { leading = value; }
		}

		public string SfntFile {
			get { return fontFile; }
			set { fontFile = value; }
		}

		public int[] Panose {
			get { return panose; }
			set { panose = value; }
		}

		/// <summary>
		/// Толщина вертикальных штрихов шрифта
		/// </summary>
		public double StemV {
			get { return stemV; }
			set { stemV = value; }
		}

		/// <summary>
		/// Толщина горизонтальных штрихов шрифта
		/// </summary>
		public double StemH {
			get { return stemH; }
			set { stemH = value; }
		}

		/// <summary>
		/// Ширина символов по умолчанию
		/// </summary>
		public double MissingWidth {
			get { return missingWidth; }
			set { missingWidth = value; }
		}

		/// <summary>
		/// Высота заглавных букв(Cap)
		/// </summary>
		public double CapHeight {
			get { return capHeight; }
			set { capHeight = value; }
		}

		/// <summary>
		/// Высота строчных букв(X)
		/// </summary>
		public double XHeight {
			get { return xHeight; }
			set { xHeight = value; }
		}

		/// <summary>
		/// Макс превышение выше «базовой линии»
		/// </summary>
		public double Ascent {
			get { return ascent; }
			set { ascent = value; }
		}

		/// <summary>
		/// Макс превышение ниже «базовой линии»
		/// </summary>
		public double Descent {
			get { return descent; }
			set { descent = value; }
		}

		public System.Drawing.Rectangle BBox {
			get { return bbox; }
			set { bbox = value; }
		}

		/// <summary>
		/// Устанавливает или возвращает кодировку шрифта
		/// </summary>
		public string Encoding {
			get { return encoding; }
			set { encoding = value; }
		}

		public double AverageWidth {
			get { return averageWidth; }
			set { averageWidth = value; }
		}

		public double MaxWidth {
			get { return maxWidth; }
			set { maxWidth = value; }
		}

		public double XMin {
			get { return xMin; }
			set { xMin = value; }
		}

		public double YMin {
			get { return yMin; }
			set { yMin = value; }
		}

		#endregion
	}
}
