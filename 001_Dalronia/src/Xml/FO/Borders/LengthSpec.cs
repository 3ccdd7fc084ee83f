namespace Dalronia.Xml.FO.Borders {
	using Dalronia.Core;
	/// <summary>
	/// Содержит ограничения на размер объекта.
	/// </summary>	
	internal struct LengthSpec {
		/// <summary>
		/// Минимальное значение.
		/// </summary>
		public double Minimum;
		/// <summary>
		/// Оптимальное значение.
		/// </summary>
		public double Optimum;
		/// <summary>
		/// Максимальное значение.
		/// </summary>
		public double Maximum;
		/// <summary>
		/// Конструктор. Создает объект со значением, равным Value.
		/// </summary>
		/// <param name="value">Значение.</param>
		public LengthSpec(double value) {
			Minimum=Optimum=Maximum=value;
		}
		/// <summary>
		/// Конструктор. Создает объект со значениями.
		/// </summary>
		/// <param name="minimum">Минимальное значение.</param>
		/// <param name="optimum">Оптимальное значение.</param>
		/// <param name="maximum">Максимальное значение.</param>
		public LengthSpec(double minimum, double optimum, double maximum) {
			Minimum=minimum;
			Optimum=optimum;
			Maximum=maximum;
		}
		/// <summary>
		/// Значение. Отличается от объекта тем, что задается сразу одним числом.
		/// </summary>
		public double Value {
			get {
				// A single fixed value exists only when minimum equals maximum; otherwise NaN
				// signals a range.
				if(Minimum==Maximum) return Minimum;
				return double.NaN;
			}
		}
		/// <summary>
		/// Истина, если все значнеия равны NaN.
		/// </summary>
		public bool IsUndefined {
			get {
				// True only when all three are NaN; a partly defined range counts as defined.
				return double.IsNaN(Minimum)&&double.IsNaN(Optimum)&&double.IsNaN(Maximum);
			}
		}
		/// <summary>
		/// Maps a length to a stretch ratio in [-1, 1]: -1 at or below Minimum, 0 at Optimum, 1 at
		/// or above Maximum. With 10/12/16, length 11 gives -0.5 and 14 gives 0.5. When a bound
		/// equals Optimum its branch is skipped, so no division by zero happens.
		/// </summary>
		public double GetRatio(double length) {
			if(length<Minimum) return -1;
			if(length<Optimum) return (length-Optimum)/(Optimum-Minimum);
			if(length<Maximum) return (length-Optimum)/(Maximum-Optimum);
			return 1;
		}
		/// <summary>
		/// Inverse of GetRatio, interpolating linearly toward Maximum for positive ratios and
		/// toward Minimum for negative ones. With 10/12/16, ratio 0.5 gives 14 and -0.5 gives 11;
		/// ratios are clamped to [-1, 1].
		/// </summary>
		public double ToDouble(double ratio) {
			if(ratio>=1) return Maximum;
			if(ratio>=0) return Maximum*ratio+(1-ratio)*Optimum;
			if(ratio>=-1) return -Minimum*ratio+(1+ratio)*Optimum;
			return Minimum;
		}
		/// <summary>
		/// Суммирование двух объектов.
		/// </summary>
		/// <param name="left">Объект.</param>
		/// <param name="right">Объект.</param>
		/// <returns>Сумма объектов.</returns>
		public static LengthSpec operator+(LengthSpec left, LengthSpec right) {
			return new LengthSpec(
				left.Minimum+right.Minimum,
				left.Optimum+right.Optimum,
				left.Maximum+right.Maximum
				);
		}
		/// <summary>
		/// Сложение объекта с числом.
		/// </summary>
		/// <param name="left">Объект.</param>
		/// <param name="right">Число.</param>
		/// <returns>Результат.</returns>
		public static LengthSpec operator+(LengthSpec left, double right) {
			return new LengthSpec(
				left.Minimum+right,
				left.Optimum+right,
				left.Maximum+right
				);
		}
		/// <summary>
		/// Сложение объекта с FuzzyNumber.
		/// </summary>
		/// <param name="left">Объект.</param>
		/// <param name="right">FuzzyNumber.</param>
		/// <returns>Результат.</returns>
		public static LengthSpec operator+(LengthSpec left, FuzzyNumber right) {
			// FuzzyNumber.Peak is added to Optimum.
			return new LengthSpec(
				left.Minimum+right.Minimum,
				left.Optimum+right.Peak,
				left.Maximum+right.Maximum
				);
		}
		/// <summary>
		/// Вычитание двух объектов.
		/// </summary>
		/// <param name="left">Объект.</param>
		/// <param name="right">Объект.</param>
		/// <returns>Разность объектов.</returns>
		public static LengthSpec operator-(LengthSpec left, LengthSpec right) {
			return new LengthSpec(
				left.Minimum-right.Minimum,
				left.Optimum-right.Optimum,
				left.Maximum-right.Maximum
				);
		}
		/// <summary>
		/// Деление объекта на число.
		/// </summary>
		/// <param name="left">Объект.</param>
		/// <param name="right">Число.</param>
		/// <returns>Результат.</returns>
		public static LengthSpec operator/(LengthSpec left, double right) {
			// Each bound is divided independently; a zero divisor gives infinities or NaN, not an
			// exception.
			return new LengthSpec(
				left.Minimum/right,
				left.Optimum/right,
				left.Maximum/right
				);
		}
		/// <summary>
		/// Умножение объекта на число.
		/// </summary>
		/// <param name="left">Объект.</param>
		/// <param name="right">Число.</param>
		/// <returns>Результат.</returns>
		public static LengthSpec operator*(LengthSpec left, double right) {
			// A negative factor swaps the order, so Minimum can end up above Maximum.
			return new LengthSpec(
				left.Minimum*right,
				left.Optimum*right,
				left.Maximum*right
				);
		}
	}
}
