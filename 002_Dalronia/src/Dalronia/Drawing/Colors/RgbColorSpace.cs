namespace Dalronia.Drawing.Colors
{
  /// <summary>
  /// Цветовое пространство RGB
  /// </summary>
	public class RgbColorSpace : ColorSpace
	{
    private static RgbColorSpace _instance;
    /// <summary>
    /// Each of the three components ranges from 0 to 1, stored as min,max pairs.
    /// </summary>
    private RgbColorSpace() : base(new double[] { 0, 1, 0, 1, 0, 1 }) { }

    /// <summary>
    /// Объект цветового пространства RGB
    /// </summary>
    public static RgbColorSpace Instance
    {
      get
      {
        // The lazy initialisation is unsynchronised, so concurrent first calls may each create an
        // instance.
        if (_instance == null) {
          _instance = new RgbColorSpace();
        }
        return _instance;
      }
    }

		/// <summary>
		/// Тип цветового пространства
		/// </summary>
		public override NamedColor Type
		{
			get
			{
				return NamedColor.Rgb;
			}
		}

    /// <summary>
    /// Число параметров для задания цвета
    /// </summary>
    public override int ComponentCount
    {
      get { return 3; }
    }

    /// <summary>
    /// Аддитивная цветовая модель
    /// </summary>
    public override bool IsAdditive
    {
      get { return true; }
    }

    /// <summary>
    /// Эквивалентно любому цветовому пространству RGB
    /// </summary>
    /// <param name="other">Сравниваемый объект</param>
    /// <returns>Эквивалентны ли объекты</returns>
    public override bool Equals(ColorSpace other)
    {
      // Any RgbColorSpace counts as equal; null and other spaces do not.
      RgbColorSpace inst = other as RgbColorSpace;
      if (object.ReferenceEquals(inst, null)) {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Возвращает хэш код объекта
    /// </summary>
    /// <returns>Хэш код объекта</returns>
    public override int GetHashCode()
    {
      // A fixed hash keeps all RgbColorSpace instances in the same bucket, consistent with Equals.
      return 54670646;
    }
	}
}
