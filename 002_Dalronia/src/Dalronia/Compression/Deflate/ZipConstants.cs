using System.Text;

namespace Dalronia.Compression.Deflate
{
  /// <summary>
  /// Задает константы, описывающие размеры, сигнатуры и смещения полей формата zip.
  /// </summary>
  public sealed class ZipConstants
  {
    /// <summary>
    /// Размер блока end of central directory record без комментария. EOCDR
    /// </summary>
    public const int Value22 = 22;

    /// <summary>
    /// Размер блока data descriptor. EDD
    /// </summary>
    public const int Value12 = 12;

    /// <summary>
    /// Размер блока local file header без имени файла и extra поля. LOCHDR
    /// </summary>
    public const int Value30 = 30;

    /// <summary>
    /// Размер блока central file header без имени файла, комментария и extra поля. CENHDR
    /// </summary>
    public const int Value46 = 46;

    /// <summary>
    /// These three sizes are listed without a description here.
    /// </summary>
    public const int Value20 = 20;
    public const int Value50 = 50;
    public const int Value16 = 16;

    // file header signatures.
    public const int Value67324752 = 0x04034b50;  // "PK\003\004"

    // offsets for item values in the file header.
    public const int Value4A = 4;
    public const int Value6A = 6;
    public const int Value8A = 8;
    public const int Value10A = 10;
    public const int Value14 = 14;
    public const int Value18 = 18;
    public const int Value22A = 22;
    public const int Value26 = 26;
    public const int Value28A = 28;

    /// <summary>
    /// The data descriptor signature; it equals the one repeated below as the extra local header
    /// signature.
    /// </summary>
    public const int Value134695760 = 0x08074b50;  // "PK\007\010"
    public const int Value808471376 = 0x30304b50;  // "PK00"

    // central header signatures.
    public const int Value33639248 = 0x02014b50;  // "PK\001\002"

    // offsets for item values in the central header.
    public const int Value4C = 4;
    public const int Value6B = 6;
    public const int Value8C = 8;
    public const int Value10B = 10;
    public const int Value12B = 12;
    public const int Value16A = 16;
    public const int Value20B = 20;
    public const int Value24 = 24;
    public const int Value28B = 28;
    public const int Value30A = 30;
    public const int Value32 = 32;
    public const int Value34 = 34;
    public const int Value36 = 36;
    public const int Value38 = 38;
    public const int Value42 = 42;

    /// <summary>
    /// These two signatures are listed without a stated role here.
    /// </summary>
    public const int Value101075792 = 0x06064b50;  // "PK\006\006"
    public const int Value84233040 = 0x05054b50;  // "PK\005\005"

    // end of central directory header signatures. EOCDR
    public const int Value101010256 = 0x06054b50;  // "PK\005\006"

    // offsets for item values in the end of central directory header. EOCDR
    public const int Value4D = 4;
    public const int Value6C = 6;
    public const int Value8D = 8;
    public const int Value10C = 10;
    public const int Value12C = 12;
    public const int Value16B = 16;
    public const int Value20C = 20;

    // extra local header signatures.
    public const int Value134695760B = 0x08074b50;  //"PK\007\010"

    // offsets for item values in the data descriptor. EDD
    public const int Value4B = 4;
    public const int Value8B = 8;
    public const int Value12A = 12;

    /// <summary>
    /// Zero until set; with Encoding.GetEncoding, 0 selects the system default code page.
    /// </summary>
    private static int _codePage;

    /// <summary>
    /// Назначенная кодовая страница
    /// </summary>
    public static int CodePage
    {
      get { return _codePage; }
      set { _codePage = value; }
    }

    /// <summary>
    /// Декодирует массив байт в строку при заданной кодовой странице
    /// </summary>
    /// <param name="bytes">Массив</param>
    /// <param name="length">Длина массива</param>
    /// <returns>Строка</returns>
    public static string GetString2(byte[] bytes, int length)
    {
      // GetEncoding throws for a code page unsupported on the platform; length must not exceed
      // bytes.Length.
      return Encoding.GetEncoding(CodePage).GetString(bytes, 0, length);
    }

    /// <summary>
    /// Декодирует массив байт в строку при заданной кодовой странице
    /// </summary>
    /// <param name="bytes">Массив</param>
    /// <returns>Строка</returns>
    public static string GetString3(byte[] bytes)
    {
      // A null array throws here when its length is read.
      return GetString2(bytes, bytes.Length);
    }

    /// <summary>
    /// Кодирует строку в массив байт
    /// </summary>
    /// <param name="name">Строка</param>
    /// <returns>Массив байт</returns>
    public static byte[] GetBytes2(string name)
    {
      return Encoding.GetEncoding(CodePage).GetBytes(name);
    }
  }
}
