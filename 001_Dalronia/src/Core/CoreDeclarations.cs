namespace Dalronia.Core
{
    using System.Collections;

    /// <summary>
    /// The members match IMergeFieldResolver in name and signature, so one class can implement both
    /// interfaces with a single set of public methods.
    /// </summary>
    internal interface ConfigTarget
    {
        string ResolveMergeField(string name);
        int RecordNumber();
        bool NextRecord();
    }

    internal interface FormatWarning
    {
        string Message { get; }
        object Source { get; }
        string HelpLink { get; }
        double Level { get; }
        string Type { get; }
    }

    internal enum RenderingIntent
    {
    Unknown,
    Perceptual,
    RelativeColorimetric,
    Saturation,
    AbsoluteColorimetric
    }
    /// <summary>
    /// The values are implicit and depend on declaration order, so new members belong at the end.
    /// </summary>
    internal enum BaselineMode
    {
    Unknown,
    Common,
    Script2,
    Script3,
    Script4,
    Script5,
    Script6,
    Script7,
    Script8,
    Script9,
    Script10,
    Script11,
    Script12,
    Script13,
    Script14,
    Script15,
    Script16,
    Script17,
    Script18,
    Script19,
    Script20,
    Script21,
    Script22,
    Script23,
    Script24,
    Script25,
    Script26,
    Script27,
    Script28,
    Script29,
    Script30,
    Script31,
    Script32,
    Script33,
    Script34,
    Script35,
    Script36,
    Script37,
    Script38,
    Script39,
    Script40,
    /// <summary>
    /// Unknown takes 0 and Common takes 1, so Inherited lands on 41 and every ScriptN member keeps
    /// the value N. Inserting or removing a member above Script54 breaks that match for everything
    /// after it.
    /// </summary>
    Inherited,
    Script42,
    Script43,
    Script44,
    Script45,
    Script46,
    Script47,
    Script48,
    Script49,
    Script50,
    Script51,
    Script52,
    Script53,
    Script54,
    // The scripts by name, as the font baseline tables use them (the values index
    // ScriptTags.ScriptCodes: latn, grek, cyrl, deva, beng, guru, gujr, tibt, hira, kana, hani).
    Latin = Script2,
    Greek = Script3,
    Cyrillic = Script4,
    Devanagari = Script10,
    Bengali = Script11,
    Gurmukhi = Script12,
    Gujarati = Script13,
    Tibetan = Script22,
    Hiragana = Script33,
    Katakana = Script34,
    Han = Script36
    }

    internal delegate void ListChangedHandler(object sender, ListChangedEventArgs e);
    internal interface ITitled : ICollection, IEnumerable
    {
    int Type { get; }
    string Title { get; }
    }

    internal interface IIndexedAccess
    {
        object Decode( int code);

        object Decode( LogEntry entry);

        void Record( int code);

        void Record( LogEntry entry);
    }

    /// <summary>
    /// No member has the value 0, so default(FlowDirection) and a zeroed field match no name. Check
    /// for it before switching on the value.
    /// </summary>
    internal enum FlowDirection : byte
    {
        Right2 = 1,
        Left2 = 2,
        Up = 3,
        Down = 4,
        Auto = 5,
        Inherit = 6,
    }


    internal enum SideKind : byte
    {
    AfterEdge,
    Backward,
    End,
    Start,
    /// <summary>
    /// Reverse shares Backward's value 1, so a switch cannot have case labels for both.
    /// Enum.ToString on that value may print either name.
    /// </summary>
    Reverse = Backward
    }
}
