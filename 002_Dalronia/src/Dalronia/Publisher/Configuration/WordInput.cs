/*
 * Configuration section named word-input that holds the line-break character sets and a
 * field-update flag. Each property object is static and shared, and stores its value against the
 * section instance passed to GetValue or SetValue. The values array feeds both the full and the
 * serialized property lists, so all three properties are saved.
 */
namespace Dalronia.Publisher.Configuration
{
	public class WordInput : ConfigSection
	{
        /// <summary>
        /// Characters that may not begin a line, used as the default for can-not-start-line.
        /// </summary>
        private const string cantStartLine =
                @"!),.:;?]}¢·–—’”•‥…‧′╴、。〉》」』】〕〞︰︱︳︴︶︸︺︼︾﹀﹂﹄﹏﹐﹑﹒﹔﹕﹖﹗﹚﹜﹞！），．：；？］｜｝､";
        private const string cantEndLine =
                @"([{£¥‘“‵〈《「『【〔〝︵︷︹︻︽︿﹁﹃﹙﹛﹝（｛";

        static readonly StringProperty canNotStartLineProp = new StringProperty
            ( "can-not-start-line"
            , 0
            , cantStartLine
            ) {
                DisplayName = "Can Not Start Line",
                Description = "Defines the Word line-break algorithm. It's the set of characters that can not start new line.",
                Category = "Typography"
            };

        static readonly StringProperty canNotEndLineProp = new StringProperty
            ( "can-not-end-line"
            , 0
            , cantEndLine
            ) {
                DisplayName = "Can Not End Line",
                Description = "Defines the Word line-break algorithm. It's the set of characters after which line-break can not be done.",
                Category = "Typography"
            };

        /// <summary>
        /// Has no accessor in this class, so it is reached only through the property arrays.
        /// </summary>
        static readonly BooleanProperty updateFieldsBeforePrintingProp = new BooleanProperty
            ( "update-fields-before-printing"
            , 0
            , true
            );

		/// <summary>
		/// Hides the base values member with new; both overrides below return this array.
		/// </summary>
		static readonly new ConfigProperty[] values =
			new ConfigProperty[] { canNotStartLineProp, canNotEndLineProp, updateFieldsBeforePrintingProp };
        
        public string CanNotStartLine
        {
            get { return canNotStartLineProp.GetValue(this); }
            set { canNotStartLineProp.SetValue(this, value); }
        }
        
        public string CanNotEndLine
        {
            get { return canNotEndLineProp.GetValue(this); }
            set { canNotEndLineProp.SetValue(this, value); }
        }
        
		public WordInput() : base ("word-input") {}
		public WordInput(ConfigSection parent)
			: base ("word-input", parent) {}

		protected override ConfigProperty[] AllProperties { get { return values; } }
		protected override ConfigProperty[] SerializedProperties { get { return values; } }
	}
}
