/*
 * Declares the contracts of the PDF object model that the rest of the code works against, plus the
 * option enums and callback shapes it uses. PdfFactory makes the concrete objects behind these
 * interfaces, and PdfParser turns the values it reads into them through that factory. A direct
 * object holds its value, while an indirect object wraps one and carries an object number and
 * generation. Arrays and dictionaries can hold either kind. IndirectObjectTable hands out indirect
 * objects, so a holder can exist first and get its value later through Direct.
 */
namespace Dalronia.Pdf
{
    using System;
    using System.Collections;
    using System.IO;

    internal interface PdfArray : PdfDirectObject, PdfObject, ICloneable, ICollection, IEnumerable
    {
    PdfObject this[ int index] { get; set; }
    PdfObject this[ int index, bool resolve] { get; }

    void Clear();

    void Add(PdfObject value);

    /// <summary>
    /// Shifts later elements up by one. PageLabels.Put calls it twice, at i and then at i + 1, so a
    /// new index and its label land together before the first larger index: for Nums [0 d0 5 d5]
    /// and page 3 the loop stops at i = 2, giving [0 d0 3 d3 5 d5].
    /// </summary>
    void Insert( int position, PdfObject value);

    /// <summary>
    /// Returns the object taken out; PdfArrayCollection.RemoveItemAt drops that result.
    /// </summary>
    PdfObject RemoveAt( int index);

    void Remove(PdfObject value);
    }

    internal delegate void ArrayChangedHandler(PdfArray sender, int index, PdfObject value);

    internal interface PdfObject : ICloneable
    {
    ActionBase Metadata  { get; set; }
    long Size { get; }
    PdfType Type { get; }
    bool IsContained { get; }
    Document OwnerDocument { get; }
    bool IsModified { get; set; }
    PdfObject Parent { get; set; }
    /// <summary>
    /// PdfParser maps the file's numbers for the catalog, the info dictionary and each page to
    /// these holders, so references to them in the file land on the document's own objects.
    /// </summary>
    PdfIndirectObject HoldingObject { get; }
    /// <summary>
    /// On an indirect object, setting this gives the holder its value. CreateIndirect and the
    /// parser's pending loop both set it after the holder already exists.
    /// </summary>
    PdfDirectObject Direct { get; set; }
    object RawValue { get; set; }
    }

    internal interface PdfIndirectObject : PdfObject, ICloneable
    {
    PdfDirectObject TakeValue();

    int Number { get; }

    int Generation { get; }
    }

    /// <summary>
    /// CreateDefault maps seven of these to an empty object (Integer to 0, Real to 0.0, Name to an
    /// empty name). Null, Stream and Indirect fall to its default branch and give the null object.
    /// </summary>
    internal enum PdfType
    {
        Null = 0,
        Integer = 1,
        Real = 2,
        Boolean = 3,
        Array = 4,
        String = 5,
        Dictionary = 6,
        Name = 7,
        Stream = 8,
        Indirect = 9,
    }

    internal interface PdfNumber : PdfDirectObject, PdfObject, ICloneable
    {
    double AsDouble { get; }

    int AsInt { get; }

    long AsLong { get; }
    }

    /// <summary>
    /// CreateInteger and CreateNumber(long) return this type, with a long Value.
    /// </summary>
    internal interface PdfNumber2 : PdfNumber, PdfDirectObject, PdfObject, ICloneable
    {
    long Value { get; set; }
    }

    /// <summary>
    /// CreateReal and CreateNumber(double) return this type, with a double Value.
    /// </summary>
    internal interface PdfInteger : PdfNumber, PdfDirectObject, PdfObject, ICloneable
    {
    double Value { get; set; }
    }

    internal interface PdfString : PdfDirectObject, PdfObject, ICloneable
    {
    string Value { get; set; }

    byte[] Bytes { get; set; }
    }

    internal interface PdfName : PdfDirectObject, PdfObject, ICloneable
    {
    string Value { get; set; }
    }

    internal interface PdfBoolean : PdfDirectObject, PdfObject, ICloneable
    {
    bool Value { get; set; }
    }

    internal interface PdfDictionary : PdfDirectObject, PdfObject, ICloneable, ICollection, IEnumerable
    {
    PdfObject this[PdfName key] { get; set; }
    PdfObject this[ string key] { get; set; }
    PdfObject this[PdfName key, bool resolve] { get; }
    PdfObject this[string key, bool resolve] { get; }

    PdfObject Remove(PdfName key);
    PdfObject Remove( string key);

    void Clear();

    bool ContainsKey(PdfName key);
    bool ContainsKey( string key);
    bool ContainsValue(PdfObject value);

    ICollection Keys { get; }
    ICollection Values { get; }
    }

    internal delegate void DictionaryChangedHandler(PdfDictionary sender, string key, PdfObject value);

    [Flags]
    internal enum FileAccess2
    {
        Read = 1,
        Write = 2,
        /// <summary>
        /// Read | Write, that is 1 | 2.
        /// </summary>
        ReadWrite = 3,
        Append = 4,
        Create = 0x100,
        Truncate = 0x200,
        /// <summary>
        /// 0x500 includes the Create bit 0x100, so a test of (mode &amp; Create) != 0 is true for
        /// both Create and CreateNew.
        /// </summary>
        CreateNew = 0x500
    }

    internal interface PasswordProvider
    {
        string GetName();
        string GetDescription();
    }

    internal interface IStreamCodec
    {
        Stream OpenStream(Document document, ExternalResource resource);
        void WriteStream(Document document, ExternalResource resource, Stream stream);
    }

    internal delegate EncryptionOptions SecurityHandlerFactory(PdfDictionary encryptDictionary, PasswordProvider passwordProvider);

    internal interface PdfStream : PdfDirectObject, PdfObject, ICloneable
    {
    PdfDictionary Dictionary { get; }
    Stream GetStream();
    Stream Decode();

    Stream GetEncodedStream();
    Stream GetEncodedStream(
        PdfObject filter, 
        PdfObject decodeParameters);

    void SetStream(Stream stream);
    void Write(Stream stream);
    /// <summary>
    /// Takes data already encoded by the filters the Dictionary names, whereas SetStream takes
    /// decoded data. PdfFactory.CreateStream picks one by its encoded flag, and the parser passes
    /// file bytes here untouched.
    /// </summary>
    void SetEncodedStream(Stream stream);
    void Encode(
        Stream stream, 
        PdfObject filter, 
        PdfObject decodeParameters);

    /// <summary>
    /// closeStream tells whether the source is closed after use; the factory passes true for the
    /// memory streams it makes itself.
    /// </summary>
    void SetStream(
        Stream stream, 
        bool closeStream);
    void Write(
        Stream stream, 
        bool closeStream);
    void SetEncodedStream(
        Stream stream, 
        bool closeStream);
    void Encode(
        Stream stream, 
        PdfObject filter, 
        PdfObject decodeParameters, 
        bool closeStream);

    bool IsCompressed { get; }
    ExternalResource Compression { get; }
    }

    internal interface EncryptionOptions
    {
    PdfDictionary EncryptDictionary { get; }
    /// <summary>
    /// Both take the number and generation of the object the data belongs to, because PDF
    /// encryption derives each object's key from them.
    /// </summary>
    byte[] Decrypt(PdfString data, int objectNumber, int generation);
    byte[] Encrypt(PdfString data, int objectNumber, int generation);

    Stream CreateDecryptStream(Stream data, int objectNumber, int generation);
    Stream CreateEncryptStream(Stream data, int objectNumber, int generation);

    PdfDictionary CreateDictionary(Document document);

    string Filter { get; }
    int KeyLength { get; }
    uint Permissions { get; }
    }

    internal interface IStreamHandler
    {
    bool Handle(PdfStream stream);
    }

    internal interface IndirectObjectTable : ICollection, IEnumerable
    {
    PdfIndirectObject this[ int number] { get; }

    /// <summary>
    /// Gives an indirect object with no value yet. PdfParser.Build takes one when a reference is
    /// first met and fills it when the pending queue reaches that number, so references that loop
    /// back still end.
    /// </summary>
    PdfIndirectObject Add();
    /// <summary>
    /// Registers a ready value; PageTree uses it for a new Pages root so the catalog refers to it.
    /// </summary>
    PdfIndirectObject Add(PdfDirectObject value);

    void Delete( int number);

    void Insert(PdfIndirectObject value);
    }


    internal enum ActionOperation
    {
        /// <summary>
        /// Open is 0, so a default ActionOperation means Open.
        /// </summary>
        Open = 0,
        Print = 1,
    }

    /// <summary>
    /// Default is 0, the value of an unset field. Unknown is 0xFFFF, outside the Level1 to Level7
    /// run.
    /// </summary>
    internal enum CompatibilityLevel
    {
        Default = 0,
        Level1 = 1,
        Level2 = 2,
        Level3 = 3,
        Level4 = 4,
        Level5 = 5,
        Level6 = 6,
        Level7 = 7,
        Unknown = 0xFFFF
    }

    internal enum ResultKind
    {
        /// <summary>
        /// Unknown is -1, so a default ResultKind is None (0), not Unknown.
        /// </summary>
        Unknown = -1,
        None = 0,
        Succeeded = 1,
        Failed = 2,
        Cancelled = 3,
        Skipped = 4,
        Partial = 5
    }

    internal enum PlatformKind
    {
        Win32 = 0,
        Unix = 1,
        Mac = 2
    }

    internal delegate void ObjectChangedHandler(PdfObject sender);

    internal enum ThreadOptions
    {
    GoTo,
    GoToRemote,
    Launch,
    Thread,
    Uri,
    Sound,
    Movie,
    Hide,
    Named,
    SubmitForm,
    ResetForm,
    ImportData,
    Action,
    SetOcgState,
    Rendition,
    Transition
    }

    internal enum PlayMode
    {
    Play,
    Stop
    }

    /// <summary>
    /// Each member is its own bit, so options combine: GetMethod | Xfdf is 8 | 32 = 40.
    /// </summary>
    [Flags]
    internal enum BindingOptions
    {
    None = 0,
    Exclude = 1,
    IncludeNoValueFields = 2,
    ExportFormat = 4,
    GetMethod = 8, 
    SubmitCoordinates = 16,
    Xfdf = 32,
    IncludeAppendSaves = 64,
    IncludeAnnotations = 128,
    SubmitPdf = 256,
    CanonicalFormat = 512,
    ExcludeNonUserAnnotations = 1024,
    ExcludeFKey = 2048,
    EmbedForm = 4096
    }
    [Flags]
    internal enum ResetOptions
    {
        None = 0,
        Exclude = 1
    }

    internal enum StateChange
    {
    On,
    Off,
    Toggle
    }

    internal enum AnnotationIcon
    {
    Comment,
    Key,
    Note,
    Help,
    Paragraph,
    Insert
    }

    internal enum BorderStyle
    {
    Solid,
    Dashed,
    Beveled,
    Inset,
    Underline
    }

    internal enum LineIntent
    {
    Arrow,
    Dimension
    }

    internal enum LineCap
    {
    Square,
    Circle,
    Diamond,
    OpenArrow,
    ClosedArrow,
    None,
    Butt,
    ReversedOpenArrow,
    ReversedClosedArrow
    }

    /// <summary>
    /// Default is the first member and so 0, the value of an unset field; None is a separate
    /// member. ReviewState below follows the same pattern.
    /// </summary>
    internal enum MarkedState
    {
    Default,
    Marked,
    None
    }

    internal enum ReviewState
    {
    Default,
    Accepted,
    Rejected,
    Cancelled,
    Completed,
    Pending,
    None
    }

    internal enum Justification
    {
    Left,
    Center,
    Right
    }

    /// <summary>
    /// Visible is the first member and so 0, meaning an unset value reads as Visible.
    /// </summary>
    internal enum Visibility
    {
    Visible,
    Hidden,
    NoView
    }

    internal enum PushMode
    {
    None,
    Invert,
    Outline,
    Push,
    Toggle
    }

    internal enum LineStyle
    {
    Solid,
    Dashed
    }

    internal enum TransitionStyle
    {
    Split,
    Blinds,
    Box,
    Wipe,
    Dissolve,
    Glitter,
    Replace
    }

    /// <summary>
    /// Always is the first member and so 0, meaning an unset value reads as Always.
    /// </summary>
    internal enum ExpireMode
    {
    Always,
    Session,
    Date,
    Never
    }

    internal enum TransitionDirection
    {
    Horizontal,
    Vertical
    }
}
