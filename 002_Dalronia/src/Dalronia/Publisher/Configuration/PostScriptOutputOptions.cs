namespace Dalronia.Publisher.Configuration
{
    /// <summary>
    /// Предоставляет настройки для PS экспорта.
    /// </summary>
    internal class PostScriptOutputOptions : ConfigurableBase
    {
        #region Инициализация свойств

        /// <summary>
        /// Получает или задает, в ПС необходимо или нет
        /// подгружать полностью файлы шрифтов или только
        /// используемые символы.
        /// </summary>
        public bool SubsetFonts
        {
            // Values are held by the base configuration through the static option objects, so the
            // getters and setters keep no field of their own.
            get { return SubsetFontsOption.GetValue(this); }
            set { SubsetFontsOption.SetValue(this, value); }
        }

        /// <summary>
        /// Получает или задает, в ПС необходимо или нет
        /// подгружать полностью файлы шрифтов
        /// Type 1.
        /// </summary>
        public bool EmbedFontsType1
        {
            get { return EmbedFontsType1Option.GetValue(this); }
            set { EmbedFontsType1Option.SetValue(this, value); }
        }

        /// <summary>
        /// Получает или задает, в ПС необходимо или нет
        /// подгружать полностью файлы шрифтов
        /// True Type.
        /// </summary>
        public bool EmbedTrueTypeFonts
        {
            get { return EmbedTrueTypeFontsOption.GetValue(this); }
            set { EmbedTrueTypeFontsOption.SetValue(this, value); }
        }

        /// <summary>
        /// Инициализирует имена отображаемых свойств и
        /// их значения по умолчанию.
        /// </summary>
        private static readonly BooleanOption SubsetFontsOption =
                    new BooleanOption("subset-fonts", 0, true)
                        {
                            DisplayName = "Subset Fonts",
                            Description = "Subset Fonts",
                            Category = "PS Output Options"
                        };

        /// <summary>
        /// The second argument goes 0, 1, 2 across the three options, in the same order they appear
        /// in AllProperties.
        /// </summary>
        private static readonly BooleanOption EmbedFontsType1Option =
                    new BooleanOption("embed-fonts-type-1", 1, true)
                        {
                            DisplayName = "Embed Fonts Type 1",
                            Description = "Embed Fonts Type 1",
                            Category = "PS Output Options"
                        };

        private static readonly BooleanOption EmbedTrueTypeFontsOption =
                            new BooleanOption("embed-true-type-fonts", 2, true)
                                {
                                    DisplayName = "Embed True Type fonts",
                                    Description = "Embed True Type fonts",
                                    Category = "PS Output Options"
                                };


        /// <summary>
        /// This must be declared after the three options: static fields start in text order, and
        /// placed earlier the array would hold nulls.
        /// </summary>
        private static readonly ConfigurableProperty[] AllProperties = new ConfigurableProperty[] { SubsetFontsOption, EmbedFontsType1Option, EmbedTrueTypeFontsOption};

        #endregion

        #region Реализация ElementPart

        /// <summary>
        /// Инициализирует 
        /// <see cref="PostScriptOutputOptions"/>
        /// </summary>
        public PostScriptOutputOptions()
            : base("ps-output")
        {
        }

        /// <summary>
        /// Инициализирует 
        /// <see cref="PostScriptOutputOptions"/>
        /// </summary>
        /// <param name="source">
        /// Часть конфигурации, в котором хранится элемент и на основе его настроек заполняется настройками создаваемый элемент
        /// </param>
        public PostScriptOutputOptions(ConfigurableBase source)
            : base("ps-output", source)
        {
        }

        /// <summary>
        /// Определяет список свойст, заданных разработчиком.
        /// </summary>
        protected override ConfigurableProperty[] Properties
        {
            // Both lists return the same array, so an option added to AllProperties shows up in
            // both.
            get { return AllProperties; }
        }

        /// <summary>
        /// Определяет полный список свойств.
        /// </summary>
        protected override ConfigurableProperty[] PropertyList
        {
            get { return AllProperties; }
        }

        #endregion
    }
}
