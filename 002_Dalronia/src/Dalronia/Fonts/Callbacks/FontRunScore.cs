using System;
using System.Linq;

namespace Dalronia.Fonts.Callbacks
{
	/// <summary>
	/// Сегмент
	/// </summary>
	internal class FontRunScore:IComparable<FontRunScore>
	{
		/// <summary>
		/// Ширина
		/// </summary>
		private double position;

		/// <summary>
		/// Штраф (рассчитывается в зависимости от стиля шрифта) чем больше тем хуже
		/// </summary>
		private double penalty;

		/// <summary>
		/// Класс шрифта
		/// </summary>
		private FontKey fontKey;

		/// <summary>
		/// Создает сегмент
		/// </summary>
		/// <param name="position">Ширина</param>
		/// <param name="fontKey">Шрифт</param>
		public FontRunScore(double position, FontKey fontKey, bool isPreferred)
		{
			this.position = position;

			// A font that is not preferred starts 25 points lower, so it ranks behind a preferred
			// font that has the same penalties.
			if (!isPreferred)
				this.position -= 25;

			this.fontKey = fontKey;
		}

		/// <summary>
		/// Создает сегмент
		/// </summary>
		/// <param name="position">Ширина</param>
		/// <param name="fontKey">Шрифт</param>
		/// <param name="penalties">Данные о штрафах</param>
		/// <param name="weight">Ширина, данный сегмент должен приближаться</param>
		/// <param name="style">Стиль шрифта, данный сегмент должен приближаться</param>
		/// <param name="size">Данные о штрафах от ширины</param>
		public FontRunScore(double position, FontKey fontKey, PageLayout penalties, int weight, FontStyle style, double size, bool isPreferred) :
			this(position, fontKey, isPreferred)
		{
			if (fontKey.Weight != weight)
			{
				// Lighter fonts are charged at the Gutter rate and heavier ones at the ColumnWidth
				// rate, per 800 units of weight. For example, a font of weight 400 asked for at
				// 700 adds 300*Gutter/800.
				if (fontKey.Weight < weight)
					penalty += (weight - fontKey.Weight) * penalties.Gutter / 800;
				else
					penalty += (fontKey.Weight - weight) * penalties.ColumnWidth / 800;
			}

			switch (fontKey.Style)
			{
				// Using an upright font for a slanted request costs the full RightMargin. Swapping
				// italic or oblique with upright costs half of BottomMargin, and reversing the
				// slant costs all of it.
				case FontStyle.Normal:
					switch (style)
					{
						case FontStyle.Italic:
						case FontStyle.Oblique:
						case FontStyle.BackslantOblique:
							penalty += penalties.RightMargin;
							break;
					}

					break;
				case FontStyle.Italic:
				case FontStyle.Oblique:
					switch (style)
					{
						case FontStyle.Normal:
							penalty += penalties.BottomMargin * 0.5f;
							break;
						case FontStyle.BackslantOblique:
							penalty += penalties.BottomMargin;
							break;
					}

					break;
				case FontStyle.BackslantOblique:
					switch (style)
					{
						case FontStyle.Italic:
						case FontStyle.Oblique:
							penalty += penalties.BottomMargin;
							break;
						case FontStyle.Normal:
							penalty += penalties.BottomMargin * 0.5f;
							break;
					}

					break;
			}

			// Рассчитываем, насколько шрифт подходит по ширине
			var ratio = 1 - Math.Min((fontKey.Size / size), (size / fontKey.Size));

			// A font of normal width (100) is charged at the LeftMargin rate, and any other width
			// at the TopMargin rate.
			if (fontKey.Size == 100)
				penalty += ratio * penalties.LeftMargin;
			else
				penalty += ratio * penalties.TopMargin;
		}

		/// <summary>
		/// Ширина
		/// </summary>
		public double Position
		{
			get { return position; }
		}

		/// <summary>
		/// Класс шрифта
		/// </summary>
		public FontKey Run
		{
			get { return fontKey; }
		}

		/// <summary>
		/// Шрифт
		/// </summary>
		public Font Font
		{
			get { return fontKey.Font; }
		}

		/// <summary>
		/// Штрафное расстояние
		/// </summary>
		public double Score
		{
			get { return position - penalty + fontKey.Preference; }
		}

		/// <summary>
		/// Сокращает расстояние на 10
		/// </summary>
		public void ShiftLeft()
		{
			position -= 10;
		}

		/// <summary>
		/// Сравнивает сегмент с другим сегментом
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public int CompareTo(FontRunScore other)
		{
			// The operands are reversed, so sorting puts the highest score first.
			return other.Score.CompareTo(Score);
		}
	}
}
