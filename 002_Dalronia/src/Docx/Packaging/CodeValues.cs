/*
 * Groups integer code constants in a struct that holds no instance data.
 */
namespace Docx.Packaging {

    /// <summary>
    /// The sequence skips 2 and 15 to 17, so Last (18) is not Tredenary plus one. Limit, 1000, is
    /// much larger than every other value.
    /// </summary>
    public struct CodeValues {
        public const int Default = 0;
        public const int Primary = 1;
        public const int Secondary = 3;
        public const int Tertiary = 4;
        public const int Quaternary = 5;
        public const int Quinary = 6;
        public const int Senary = 7;
        public const int Septenary = 8;
        public const int Octonary = 9;
        public const int Nonary = 10;
        public const int Denary = 11;
        public const int Undenary = 12;
        public const int Duodenary = 13;
        public const int Tredenary = 14;
        public const int Last = 18;
        public const int Limit = 1000;
    }
}
