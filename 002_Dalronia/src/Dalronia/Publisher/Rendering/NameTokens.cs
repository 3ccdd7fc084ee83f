namespace Dalronia.Publisher.Rendering
{
    using System.IO;
    using System.Xml.XPath;

    /// <summary>
    /// Представляет внутренние константы используемые при генерировании
    /// узлов xml документа пакета XPS
    /// </summary>
    internal class NameTokens
    {
        /// <summary>
        /// Узел, содержащий геометрию
        /// </summary>
        public const string Path = "n";

        /// <summary>
        /// Ссылка на элементы
        /// </summary>
        public const string UseElement = "use";

        /// <summary>
        /// Просто текст
        /// </summary>
        public const string Text = "%text";

        /// <summary>
        /// Отдельный блок текста, который может благодаря шрифтам иметь трансформацию
        /// </summary>
        public const string TspanElement = "tspan";

        /// <summary>
        /// Узел для определения внутренних элементов,
        /// которые не будут отрисованны,
        /// но будут искать по ссылке при отрисовке.
        /// </summary>
        public const string DefsElement = "defs";

        /// <summary>
        /// Изображение
        /// </summary>
        public const string Image = "image";

        #region PageContent
        /// <summary>
        /// Содержит имя файла относительно текущего файла
        /// </summary>
        public const string FfOperator = "ff";

        /// <summary>
        /// Содержит таблицу соответствия индекса шрифта (ff)
        /// и ff файла
        /// </summary>
        public const string ScfOperator = "scf";
        #endregion

        #region Path
        /// <summary>
        /// Строка, описывающая текст для выполнения, в тэге n
        /// </summary>
        public const string ShowTextOperator = "Tj";

        /// <summary>
        /// Элемент вывода формы (например п.т. Canvas.Background)
        /// </summary>
        public const string SefOperator = "sef";

        /// <summary>
        /// Правило окончания чертежа (уменьшение насыщенности - nonzero)
        /// </summary>
        public const string ClipOperator = "W";

        /// <summary>
        /// Правило окончания чертежа (инверсия - evenodd) 
        /// </summary>
        public const string ClipEvenOddOperator = "W*";

        /// <summary>
        /// Элемент, описывающий область обрезки для путей.
        /// </summary>
        public const string ClipPathElement = "clippath";
        #endregion

        /// <summary>
        /// Словарь тэга use, 
        /// описывающий отрисовку фигуры
        /// отдельным элементом, которая может
        /// быть повторно отрисована по данной ссылке.
        /// </summary>
        public const string IdAttribute = "id";

        #region Text
        /// <summary>
        /// Перечень шрифтов, разделенные запятой
        /// </summary>
        public const string FontFamily = "font-family";

        /// <summary>
        /// Начертание
        /// </summary>
        public const string FontWeight = "font-weight";

        /// <summary>
        /// Наклон шрифта
        /// </summary>
        public const string FontStyle = "font-style";

        /// <summary>
        /// Растяжение шрифта
        /// </summary>
        public const string FontStretch = "font-stretch";

        /// <summary>
        /// Аттрибут для текста
        /// </summary>
        public const string ConcatMatrix = "cm";

        /// <summary>
        /// Указывает ширину строки
        /// </summary>
        public const string TextLengthAttribute = "textLength";

        /// <summary>
        /// Тип растягивания строки
        /// </summary>
        public const string LengthAdjustAttribute = "lengthAdjust";

        /// <summary>
        /// Размер шрифта
        /// </summary>
        public const string FontSize = "font-size";

        /// <summary>
        /// Расстояние между словами 
        /// </summary>
        public const string WordSpacing = "word-spacing";

        /// <summary>
        /// Расстояние между символами
        /// </summary>
        public const string LetterSpacing = "letter-spacing";

        /// <summary>
        /// Указывает менять ли шрифт при печати (0 - менять)
        /// </summary>
        public const string ExecForm = "execform";

        #endregion

        #region Path
        /// <summary>
        /// Тип десетичного числа
        /// </summary>
        public const string IntegerFormat = " %d";

        /// <summary>
        /// Стиль соединения линий
        /// </summary>
        public const string LineJoinOperator = "j";

        /// <summary>
        /// Стиль концевой линии
        /// </summary>
        public const string LineCapOperator = "J";

        /// <summary>
        /// Острый угол в углу
        /// </summary>
        public const string MiterLimitOperator = "M";

        /// <summary>
        /// Ширина линии
        /// </summary>
        public const string LineWidthOperator = "w";

        /// <summary>
        /// Стиль штриховки, если есть
        /// </summary>
        public const string DashOperator = "sd";

        /// <summary>
        /// Смещение для штриховки
        /// </summary>
        public const string StrokeDashOffset = "stroke-dashoffset";

        /// <summary>
        /// Элемент закраски фигуры, 
        /// с петлями, которые убираются
        /// в сумме, дающей в результате ноль. 
        /// Если производится закраска — 
        /// отбрасывается верхняя часть пути;
        /// если отсечение - отбрасывается нижняя часть пути.
        /// </summary>
        public const string Fill = "f";

        /// <summary>
        /// Элемент закраски фигуры, 
        /// который удаляет внутренние петли пути
        /// и закрашивает нечетное число внешних
        /// пересекающихся петлей.
        /// </summary>
        public const string FillEvenOddOperator = "f*";

        /// <summary>
        /// Отсутствует в спецификации, можно указывать блок transparent
        /// </summary>
        public const string FillOpacity = "fill-opacity";

        /// <summary>
        /// Правило окончания. Может быть "0" или "1".
        /// </summary>
        public const string FillRuleFormat = "f %fill-rule";

        /// <summary>
        /// Элемент задачи линии. Этот элемент имеет параметры, 
        /// описанные в элементе "n".
        /// </summary>
        public const string StrokeOperator = "S";

        /// <summary>
        /// Прозрачность линии
        /// </summary>
        public const string StrokeOpacity = "stroke-opacity";
        #endregion

        #region Transform
        /// <summary>
        /// Изменение разрешения и координат
        /// </summary>
        public const string Transform = "cm";
        #endregion

        #region Общие атрибуты (Image & etc)
        /// <summary>
        /// Координата по оси x
        /// </summary>
        public const string X = "x";

        /// <summary>
        /// Координата по оси y
        /// </summary>
        public const string Y = "y";

        /// <summary>
        /// Координашты видимой области
        /// </summary>
        public const string ViewBoxAttribute = "viewBox";

        /// <summary>
        /// Ширина
        /// </summary>
        public const string Width = "width";

        /// <summary>
        /// Высота
        /// </summary>
        public const string Height = "height";
        #endregion

        #region Clipping
        /// <summary>
        /// Защита процесса отсечения
        /// </summary>
        public const string SaveStateOperator = "q";

        /// <summary>
        /// Восстановление
        /// </summary>
        public const string RestoreStateOperator = "Q";
        #endregion
    }
}
