/*
 * Builds the MathML vocabulary for the XML code: one object per element name, one per attribute
 * name, the attributes each element accepts, and the children each container element may hold. The
 * constructor does all of the work in a fixed order. It registers the instance in SchemaRegistry,
 * interns each element name through the NameTable and creates the MathMLElement objects, then
 * creates the attribute definitions. Next it gathers attributes into shared arrays handed to
 * SetAttributes, and finally gathers elements into child groups handed to SetContent. Every field
 * is readonly, so the schema cannot change once the constructor returns, and MathElement exposes
 * the math element as a SchemaNode.
 */
namespace Dalronia.Xml.MathML {
	using DefaultValue2 = Dalronia.Xml.Attributes.IntegerAttribute;
	using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;
	using IntegerAttribute = Dalronia.Xml.Attributes.IntegerAttribute;
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeName = Dalronia.Xml.AttributeFactory;
  using Dalronia.Collections;
  using Dalronia.Xml;
  using Dalronia.Xml.Attributes;
  using Dalronia.Xml.Formatting;
  using Dalronia.Xml.Layout.Attributes;

  /// <summary>
  /// The using aliases above make AttributeDefinition mean CssAttributeParser, AttributeName mean
  /// AttributeFactory, and DefaultValue2 a second name for IntegerAttribute. So every attribute
  /// field below is typed CssAttributeParser, and `new DefaultValue2(1)` builds an
  /// IntegerAttribute. The specialised classes created in the constructor, such as BooleanAttribute
  /// or FallbackValueAttribute, are all assignable to that field type. That is what lets them share
  /// the AttributeDefinition[] groups the constructor passes to SetAttributes.
  /// </summary>
  internal class MathMLSchema
  {
    //attributes
    internal readonly AttributeDefinition Accent;
    internal readonly AttributeDefinition AccentUnder;
    internal readonly AttributeDefinition ActionType;
    internal readonly AttributeDefinition Align;
    internal readonly AttributeDefinition AlignmentScope;
    internal readonly AttributeDefinition Alt;
    internal readonly AttributeDefinition AltImg;
    internal readonly AttributeDefinition AltText;
    /// <summary>
    /// Unlike the other attribute fields, this one is not built from a name in this class. The
    /// constructor copies the reference held by the Background member of the PropertyTable it
    /// receives, so its name and behaviour are whatever that table gave it.
    /// </summary>
    internal readonly AttributeDefinition ContextAttribute;
    internal readonly AttributeDefinition Base;
    internal readonly AttributeDefinition Baseline;
    internal readonly AttributeDefinition Bevelled;
    internal readonly AttributeDefinition Class;
    internal readonly AttributeDefinition Close;
    internal readonly AttributeDefinition Closure;
    /// <summary>
    /// Lower-case field built as a ColorAttribute for the name "color". It sits in tokenAttributes
    /// next to MathColor and MathBackground, which are separate ColorAttribute objects on their own
    /// name tags.
    /// </summary>
    internal readonly AttributeDefinition color;
    internal readonly AttributeDefinition ColumnAlign;
    /// <summary>
    /// Built on the same columnAlignName tag as ColumnAlign but as a ColumnAlignListAttribute
    /// rather than an AlignValuesAttribute. tableAttributes carries this one, which is how mtable
    /// receives a definition for the columnalign name.
    /// </summary>
    internal readonly AttributeDefinition ColumnAlignValues;
    internal readonly AttributeDefinition ColumnLines;
    internal readonly AttributeDefinition ColumnSpacing;
    internal readonly AttributeDefinition ColumnSpan;
    internal readonly AttributeDefinition ColumnWidth;
    internal readonly AttributeDefinition DefinitionUrl;
    internal readonly AttributeDefinition DenomAlign;
    internal readonly AttributeDefinition Depth;
    internal readonly AttributeDefinition Display;
    internal readonly AttributeDefinition DisplayStyle;
    internal readonly AttributeDefinition Edge;
    internal readonly AttributeDefinition Encoding;
    internal readonly AttributeDefinition EqualColumns;
    internal readonly AttributeDefinition EqualRows;
    internal readonly AttributeDefinition Fence;
    internal readonly AttributeDefinition FontFamily;
    internal readonly AttributeDefinition FontSize;
    internal readonly AttributeDefinition FontStyle;
    internal readonly AttributeDefinition FontWeight;
    internal readonly AttributeDefinition Form;
    internal readonly AttributeDefinition Frame;
    internal readonly AttributeDefinition FrameSpacing;
    internal readonly AttributeDefinition GroupAlign;
    internal readonly AttributeDefinition GroupAlignValues;
    internal readonly AttributeDefinition Height;
    internal readonly AttributeDefinition Href;
    internal readonly AttributeDefinition Id;
    internal readonly AttributeDefinition Index;
    internal readonly AttributeDefinition LargeOp;
    internal readonly AttributeDefinition LineBreak;
    internal readonly AttributeDefinition LineThickness;
    internal readonly AttributeDefinition LeftQuote;
    internal readonly AttributeDefinition LeftSpace;
    internal readonly AttributeDefinition Macros;
    internal readonly AttributeDefinition MathBackground;
    internal readonly AttributeDefinition MathColor;
    internal readonly AttributeDefinition MathSize;
    internal readonly AttributeDefinition MathVariant;
    internal readonly AttributeDefinition MaxSize;
    internal readonly AttributeDefinition MediumMathSpace;
    internal readonly AttributeDefinition MinLabelSpacing;
    internal readonly AttributeDefinition MinSize;
    /// <summary>
    /// Attribute for the name "mode". The element field ModeElement is interned from the same
    /// "mode" string with the same second argument, so one name backs both an attribute definition
    /// and an element.
    /// </summary>
    internal readonly AttributeDefinition Mode;
    internal readonly AttributeDefinition MovableLimits;
    internal readonly AttributeDefinition Name;
    internal readonly AttributeDefinition NArgs;
    internal readonly AttributeDefinition NumAlign;
    internal readonly AttributeDefinition Occurrence;
    internal readonly AttributeDefinition Open;
    internal readonly AttributeDefinition Order;
    internal readonly AttributeDefinition Other;
    internal readonly AttributeDefinition Overflow;
    internal readonly AttributeDefinition RowAlign;
    /// <summary>
    /// Shares rowAlignName with RowAlign but is a RowAlignValuesAttribute; this is the one
    /// tableAttributes carries to mtable.
    /// </summary>
    internal readonly AttributeDefinition RowAlignValues;
    internal readonly AttributeDefinition RowLines;
    internal readonly AttributeDefinition RowSpacing;
    internal readonly AttributeDefinition RowSpan;
    internal readonly AttributeDefinition RightQuote;
    internal readonly AttributeDefinition RightSpace;
    internal readonly AttributeDefinition Scope;
    internal readonly AttributeDefinition ScriptLevel;
    internal readonly AttributeDefinition ScriptMinSize;
    internal readonly AttributeDefinition ScriptSizeMultiplier;
    /// <summary>
    /// Built as an IntegerAttribute like Index and ScriptLevel, but its third argument is an
    /// IntegerAttribute holding 1, where those two receive null. maction lists it next to
    /// ActionType.
    /// </summary>
    internal readonly AttributeDefinition Selection;
    internal readonly AttributeDefinition Separator;
    internal readonly AttributeDefinition Separators;
    internal readonly AttributeDefinition Side;
    internal readonly AttributeDefinition Stretchy;
    internal readonly AttributeDefinition Style;
    internal readonly AttributeDefinition SubscriptShift;
    internal readonly AttributeDefinition SuperscriptShift;
    internal readonly AttributeDefinition Symmetric;
    internal readonly AttributeDefinition ThickMathSpace;
    internal readonly AttributeDefinition ThinMathSpace;
    internal readonly AttributeDefinition Type;
    /// <summary>
    /// Shares the "type" tag with Type. commonAttributes carries TypeValues, while
    /// mathCommonAttributes carries Type. Elements such as ci, cn, csymbol, declare, set and
    /// tendsto list commonAttributes and also Type, so each of them is given two definitions under
    /// the one type name.
    /// </summary>
    internal readonly AttributeDefinition TypeValues;
    internal readonly AttributeDefinition VeryThickMathSpace;
    internal readonly AttributeDefinition VeryThinMathSpace;
    internal readonly AttributeDefinition VeryVeryThickMathSpace;
    internal readonly AttributeDefinition VeryVeryThinMathSpace;
    internal readonly AttributeDefinition Width;
    internal readonly AttributeDefinition Xref;

    //elements
    internal readonly MathMLElement PcData;
    internal readonly MathMLElement Abs;
    internal readonly MathMLElement And;
    internal readonly MathMLElement Annotation;
    internal readonly MathMLElement AnnotationXml;
    internal readonly MathMLElement Apply;
    internal readonly MathMLElement Approx;
    internal readonly MathMLElement ArcCos;
    internal readonly MathMLElement ArcCosh;
    internal readonly MathMLElement ArcCot;
    internal readonly MathMLElement ArcCoth;
    internal readonly MathMLElement ArcCsc;
    internal readonly MathMLElement ArcCsch;
    internal readonly MathMLElement ArcSec;
    internal readonly MathMLElement ArcSech;
    internal readonly MathMLElement ArcSin;
    internal readonly MathMLElement ArcSinh;
    internal readonly MathMLElement ArcTan;
    internal readonly MathMLElement ArcTanh;
    internal readonly MathMLElement Arg;
    internal readonly MathMLElement BVar;
    internal readonly MathMLElement Card;
    internal readonly MathMLElement CartesianProduct;
    internal readonly MathMLElement Ceiling;
    internal readonly MathMLElement Ci;
    internal readonly MathMLElement Cn;
    internal readonly MathMLElement Codomain;
    internal readonly MathMLElement Complexes;
    internal readonly MathMLElement Compose;
    internal readonly MathMLElement Condition;
    internal readonly MathMLElement Conjugate;
    internal readonly MathMLElement Cos;
    internal readonly MathMLElement Cosh;
    internal readonly MathMLElement Cot;
    internal readonly MathMLElement Coth;
    internal readonly MathMLElement Csc;
    internal readonly MathMLElement Csch;
    internal readonly MathMLElement CSymbol;
    internal readonly MathMLElement Curl;
    internal readonly MathMLElement Declare;
    internal readonly MathMLElement Degree;
    internal readonly MathMLElement Determinant;
    internal readonly MathMLElement Diff;
    internal readonly MathMLElement Divergence;
    internal readonly MathMLElement Divide;
    internal readonly MathMLElement Domain;
    internal readonly MathMLElement DomainOfApplication;
    internal readonly MathMLElement EmptySet;
    internal readonly MathMLElement Eq;
    internal readonly MathMLElement Equivalent;
    internal readonly MathMLElement EulerGamma;
    internal readonly MathMLElement Exists;
    internal readonly MathMLElement Exp;
    internal readonly MathMLElement ExponentialE;
    internal readonly MathMLElement Factorial;
    internal readonly MathMLElement FactorOf;
    internal readonly MathMLElement False;
    internal readonly MathMLElement Floor;
    internal readonly MathMLElement Fn;
    internal readonly MathMLElement ForAll;
    internal readonly MathMLElement Gcd;
    internal readonly MathMLElement Geq;
    internal readonly MathMLElement Grad;
    internal readonly MathMLElement Gt;
    internal readonly MathMLElement Ident;
    internal readonly MathMLElement Image;
    internal readonly MathMLElement Imaginary;
    internal readonly MathMLElement ImaginaryI;
    internal readonly MathMLElement Implies;
    internal readonly MathMLElement In;
    internal readonly MathMLElement Infinity;
    internal readonly MathMLElement Int;
    internal readonly MathMLElement Integers;
    internal readonly MathMLElement Intersect;
    internal readonly MathMLElement Interval;
    internal readonly MathMLElement Inverse;
    internal readonly MathMLElement Lambda;
    internal readonly MathMLElement Laplacian;
    internal readonly MathMLElement Lcm;
    internal readonly MathMLElement Leq;
    internal readonly MathMLElement Limit;
    internal readonly MathMLElement List;
    internal readonly MathMLElement Ln;
    internal readonly MathMLElement Log;
    internal readonly MathMLElement LogBase;
    internal readonly MathMLElement LowLimit;
    internal readonly MathMLElement Lt;
    internal readonly MathMLElement MAction;
    internal readonly MathMLElement MAlignGroup;
    internal readonly MathMLElement MAlignMark;
    /// <summary>
    /// The element returned by MathElement. It is the only element given mathCommonAttributes and
    /// mathAttributes instead of commonAttributes, and its children come from mathContent.
    /// </summary>
    internal readonly MathMLElement Math;
    internal readonly MathMLElement Matrix;
    internal readonly MathMLElement MatrixRow;
    internal readonly MathMLElement Max;
    internal readonly MathMLElement Mean;
    internal readonly MathMLElement Median;
    internal readonly MathMLElement MEnclose;
    internal readonly MathMLElement MError;
    internal readonly MathMLElement MFenced;
    internal readonly MathMLElement MFrac;
    internal readonly MathMLElement MGlyph;
    internal readonly MathMLElement MI;
    internal readonly MathMLElement Min;
    internal readonly MathMLElement Minus;
    internal readonly MathMLElement MLabeledTr;
    internal readonly MathMLElement MMultiScripts;
    internal readonly MathMLElement MN;
    internal readonly MathMLElement MO;
    internal readonly MathMLElement ModeElement;
    internal readonly MathMLElement Moment;
    internal readonly MathMLElement MomentAbout;
    internal readonly MathMLElement MOver;
    internal readonly MathMLElement MPadded;
    internal readonly MathMLElement MPhantom;
    /// <summary>
    /// Used in this class only as a child. It is a member of presentationContent,
    /// multiScriptsContent and annotationXmlContent, so every presentation container built on those
    /// groups lists it.
    /// </summary>
    internal readonly MathMLElement MPrescripts;
    internal readonly MathMLElement MRoot;
    internal readonly MathMLElement MRow;
    internal readonly MathMLElement MS;
    internal readonly MathMLElement MSpace;
    internal readonly MathMLElement MSqrt;
    internal readonly MathMLElement MStyle;
    internal readonly MathMLElement MSub;
    internal readonly MathMLElement MSubSup;
    internal readonly MathMLElement MSup;
    internal readonly MathMLElement MTable;
    internal readonly MathMLElement MTd;
    internal readonly MathMLElement MText;
    internal readonly MathMLElement MTr;
    internal readonly MathMLElement MUnder;
    internal readonly MathMLElement MUnderOver;
    internal readonly MathMLElement NaturalNumbers;
    internal readonly MathMLElement Neq;
    /// <summary>
    /// Built from the interned name "none"; it is an element object, not an empty marker. It is in
    /// presentationContent and multiScriptsContent alongside MPrescripts, so the same containers
    /// accept both.
    /// </summary>
    internal readonly MathMLElement None;
    internal readonly MathMLElement Not;
    internal readonly MathMLElement NotANumber;
    internal readonly MathMLElement NotIn;
    internal readonly MathMLElement NotPrSubset;
    internal readonly MathMLElement NotSubset;
    internal readonly MathMLElement Or;
    internal readonly MathMLElement Otherwise;
    internal readonly MathMLElement OuterProduct;
    internal readonly MathMLElement PartialDiff;
    internal readonly MathMLElement Pi;
    internal readonly MathMLElement Piece;
    internal readonly MathMLElement Piecewise;
    internal readonly MathMLElement Plus;
    internal readonly MathMLElement Power;
    internal readonly MathMLElement Primes;
    internal readonly MathMLElement Product;
    internal readonly MathMLElement PrSubset;
    internal readonly MathMLElement Quotient;
    internal readonly MathMLElement Rationals;
    internal readonly MathMLElement Real;
    internal readonly MathMLElement Reals;
    internal readonly MathMLElement Reln;
    internal readonly MathMLElement Rem;
    internal readonly MathMLElement Root;
    internal readonly MathMLElement ScalarProduct;
    internal readonly MathMLElement Sdev;
    internal readonly MathMLElement Sec;
    internal readonly MathMLElement Sech;
    internal readonly MathMLElement Selector;
    internal readonly MathMLElement Semantics;
    internal readonly MathMLElement Sep;
    internal readonly MathMLElement Set;
    internal readonly MathMLElement SetDiff;
    internal readonly MathMLElement Sin;
    internal readonly MathMLElement Sinh;
    internal readonly MathMLElement Subset;
    internal readonly MathMLElement Sum;
    internal readonly MathMLElement Tan;
    internal readonly MathMLElement Tanh;
    internal readonly MathMLElement TendsTo;
    internal readonly MathMLElement Times;
    internal readonly MathMLElement Transpose;
    internal readonly MathMLElement True;
    internal readonly MathMLElement Union;
    internal readonly MathMLElement UpLimit;
    internal readonly MathMLElement Variance;
    internal readonly MathMLElement Vector;
    internal readonly MathMLElement VectorProduct;
    internal readonly MathMLElement Xor;

    /// <summary>
    /// Needs a NameTable, whose Add turns each name string into a Tag, and a PropertyTable, whose
    /// Background member becomes ContextAttribute. The steps must keep their order. Fields start
    /// out null, and each array literal captures the field values present at the moment it runs.
    /// Moving a group array or a SetAttributes or SetContent call above the assignments it refers
    /// to would therefore place nulls in it, not the definitions or elements.
    /// </summary>
    public MathMLSchema(Dalronia.Collections.NameTable nameTable, Dalronia.Xml.Formatting.PropertyTable properties)
    {
        // Publishes this instance in SchemaRegistry.MathML before any field is set. Each element
        // and attribute field remains null until its assignment further down has run.
        SchemaRegistry.MathML = this;
        // Both locals stay null. noNamespace is the namespace of PcData and of most attributes;
        // the lines that pass a literal null pass the same value. noAttributes is the initial
        // attribute set of every element, and elements that accept attributes receive them later
        // through SetAttributes.
        Tag noNamespace = null;
        HashedStore<AttributeName> noAttributes = null;
        // Interns the MathML namespace URI once. The resulting Tag is then shared as the namespace
        // of every element except PcData, so all those elements hold the same Tag object.
        Tag mathMLNamespace = nameTable.Add("http://www.w3.org/1998/Math/MathML", 771751936);
        // The one element created without a namespace. It appears in textContent beside mglyph and
        // alone in pcDataOnly. That is how token elements, ci, csymbol, cn and annotation come to
        // list it among their children.
        PcData = new MathMLElement(noNamespace, nameTable.Add("zzz-pcdata", 1), noAttributes);
        // Each element is made from the shared namespace tag, its own interned name and the null
        // noAttributes. At this point no element has attributes or children; those are attached
        // only after every attribute definition exists, further down.
        Abs = new MathMLElement(mathMLNamespace, nameTable.Add("abs", 6), noAttributes);
        And = new MathMLElement(mathMLNamespace, nameTable.Add("and", 148), noAttributes);
        Annotation = new MathMLElement(mathMLNamespace, nameTable.Add("annotation", 164), noAttributes);
        AnnotationXml = new MathMLElement(mathMLNamespace, nameTable.Add("annotation-xml", 165), noAttributes);
        Apply = new MathMLElement(mathMLNamespace, nameTable.Add("apply", 173), noAttributes);
        Approx = new MathMLElement(mathMLNamespace, nameTable.Add("approx", 193), noAttributes);
        ArcCos = new MathMLElement(mathMLNamespace, nameTable.Add("arccos", 198), noAttributes);
        ArcCosh = new MathMLElement(mathMLNamespace, nameTable.Add("arccosh", 199), noAttributes);
        ArcCot = new MathMLElement(mathMLNamespace, nameTable.Add("arccot", 200), noAttributes);
        ArcCoth = new MathMLElement(mathMLNamespace, nameTable.Add("arccoth", 201), noAttributes);
        ArcCsc = new MathMLElement(mathMLNamespace, nameTable.Add("arccsc", 202), noAttributes);
        ArcCsch = new MathMLElement(mathMLNamespace, nameTable.Add("arccsch", 203), noAttributes);
        ArcSec = new MathMLElement(mathMLNamespace, nameTable.Add("arcsec", 206), noAttributes);
        ArcSech = new MathMLElement(mathMLNamespace, nameTable.Add("arcsech", 207), noAttributes);
        ArcSin = new MathMLElement(mathMLNamespace, nameTable.Add("arcsin", 208), noAttributes);
        ArcSinh = new MathMLElement(mathMLNamespace, nameTable.Add("arcsinh", 209), noAttributes);
        ArcTan = new MathMLElement(mathMLNamespace, nameTable.Add("arctan", 211), noAttributes);
        ArcTanh = new MathMLElement(mathMLNamespace, nameTable.Add("arctanh", 212), noAttributes);
        Arg = new MathMLElement(mathMLNamespace, nameTable.Add("arg", 217), noAttributes);
        BVar = new MathMLElement(mathMLNamespace, nameTable.Add("bvar", 564), noAttributes);
        Card = new MathMLElement(mathMLNamespace, nameTable.Add("card", 613), noAttributes);
        CartesianProduct = new MathMLElement(mathMLNamespace, nameTable.Add("cartesianproduct", 614), noAttributes);
        Ceiling = new MathMLElement(mathMLNamespace, nameTable.Add("ceiling", 626), noAttributes);
        Ci = new MathMLElement(mathMLNamespace, nameTable.Add("ci", 703), noAttributes);
        Cn = new MathMLElement(mathMLNamespace, nameTable.Add("cn", 760), noAttributes);
        Codomain = new MathMLElement(mathMLNamespace, nameTable.Add("codomain", 774), noAttributes);
        Complexes = new MathMLElement(mathMLNamespace, nameTable.Add("complexes", 858), noAttributes);
        Compose = new MathMLElement(mathMLNamespace, nameTable.Add("compose", 859), noAttributes);
        Condition = new MathMLElement(mathMLNamespace, nameTable.Add("condition", 866), noAttributes);
        Conjugate = new MathMLElement(mathMLNamespace, nameTable.Add("conjugate", 874), noAttributes);
        Cos = new MathMLElement(mathMLNamespace, nameTable.Add("cos", 928), noAttributes);
        Cosh = new MathMLElement(mathMLNamespace, nameTable.Add("cosh", 929), noAttributes);
        Cot = new MathMLElement(mathMLNamespace, nameTable.Add("cot", 930), noAttributes);
        Coth = new MathMLElement(mathMLNamespace, nameTable.Add("coth", 931), noAttributes);
        Csc = new MathMLElement(mathMLNamespace, nameTable.Add("csc", 977), noAttributes);
        Csch = new MathMLElement(mathMLNamespace, nameTable.Add("csch", 979), noAttributes);
        CSymbol = new MathMLElement(mathMLNamespace, nameTable.Add("csymbol", 987), noAttributes);
        Curl = new MathMLElement(mathMLNamespace, nameTable.Add("curl", 997), noAttributes);
        Declare = new MathMLElement(mathMLNamespace, nameTable.Add("declare", 1122), noAttributes);
        Degree = new MathMLElement(mathMLNamespace, nameTable.Add("degree", 1160), noAttributes);
        Determinant = new MathMLElement(mathMLNamespace, nameTable.Add("determinant", 1193), noAttributes);
        Diff = new MathMLElement(mathMLNamespace, nameTable.Add("diff", 1210), noAttributes);
        Divergence = new MathMLElement(mathMLNamespace, nameTable.Add("divergence", 1262), noAttributes);
        Divide = new MathMLElement(mathMLNamespace, nameTable.Add("divide", 1264), noAttributes);
        Domain = new MathMLElement(mathMLNamespace, nameTable.Add("domain", 1299), noAttributes);
        DomainOfApplication = new MathMLElement(mathMLNamespace, nameTable.Add("domainofapplication", 1300), noAttributes);
        EmptySet = new MathMLElement(mathMLNamespace, nameTable.Add("emptyset", 1430), noAttributes);
        Eq = new MathMLElement(mathMLNamespace, nameTable.Add("eq", 1469), noAttributes);
        Equivalent = new MathMLElement(mathMLNamespace, nameTable.Add("equivalent", 1479), noAttributes);
        EulerGamma = new MathMLElement(mathMLNamespace, nameTable.Add("eulergamma", 1490), noAttributes);
        Exists = new MathMLElement(mathMLNamespace, nameTable.Add("exists", 1500), noAttributes);
        Exp = new MathMLElement(mathMLNamespace, nameTable.Add("exp", 1502), noAttributes);
        ExponentialE = new MathMLElement(mathMLNamespace, nameTable.Add("exponentiale", 1505), noAttributes);
        Factorial = new MathMLElement(mathMLNamespace, nameTable.Add("factorial", 1533), noAttributes);
        FactorOf = new MathMLElement(mathMLNamespace, nameTable.Add("factorof", 1534), noAttributes);
        False = new MathMLElement(mathMLNamespace, nameTable.Add("false", 1537), noAttributes);
        Floor = new MathMLElement(mathMLNamespace, nameTable.Add("floor", 1659), noAttributes);
        Fn = new MathMLElement(mathMLNamespace, nameTable.Add("fn", 1682), noAttributes);
        ForAll = new MathMLElement(mathMLNamespace, nameTable.Add("forall", 1735), noAttributes);
        Gcd = new MathMLElement(mathMLNamespace, nameTable.Add("gcd", 1807), noAttributes);
        Geq = new MathMLElement(mathMLNamespace, nameTable.Add("geq", 1815), noAttributes);
        Grad = new MathMLElement(mathMLNamespace, nameTable.Add("grad", 1829), noAttributes);
        Gt = new MathMLElement(mathMLNamespace, nameTable.Add("gt", 1884), noAttributes);
        Ident = new MathMLElement(mathMLNamespace, nameTable.Add("ident", 2054), noAttributes);
        Image = new MathMLElement(mathMLNamespace, nameTable.Add("image", 2073), noAttributes);
        Imaginary = new MathMLElement(mathMLNamespace, nameTable.Add("imaginary", 2080), noAttributes);
        ImaginaryI = new MathMLElement(mathMLNamespace, nameTable.Add("imaginaryi", 2081), noAttributes);
        Implies = new MathMLElement(mathMLNamespace, nameTable.Add("implies", 2090), noAttributes);
        In = new MathMLElement(mathMLNamespace, nameTable.Add("in", 1737), noAttributes);
        Infinity = new MathMLElement(mathMLNamespace, nameTable.Add("infinity", 2114), noAttributes);
        Int = new MathMLElement(mathMLNamespace, nameTable.Add("int", 1738), noAttributes);
        Integers = new MathMLElement(mathMLNamespace, nameTable.Add("integers", 2152), noAttributes);
        Intersect = new MathMLElement(mathMLNamespace, nameTable.Add("intersect", 2157), noAttributes);
        Interval = new MathMLElement(mathMLNamespace, nameTable.Add("interval", 2159), noAttributes);
        Inverse = new MathMLElement(mathMLNamespace, nameTable.Add("inverse", 2173), noAttributes);
        Lambda = new MathMLElement(mathMLNamespace, nameTable.Add("lambda", 2252), noAttributes);
        Laplacian = new MathMLElement(mathMLNamespace, nameTable.Add("laplacian", 2257), noAttributes);
        Lcm = new MathMLElement(mathMLNamespace, nameTable.Add("lcm", 2297), noAttributes);
        Leq = new MathMLElement(mathMLNamespace, nameTable.Add("leq", 2325), noAttributes);
        Limit = new MathMLElement(mathMLNamespace, nameTable.Add("limit", 2346), noAttributes);
        List = new MathMLElement(mathMLNamespace, nameTable.Add("list", 2388), noAttributes);
        Ln = new MathMLElement(mathMLNamespace, nameTable.Add("ln", 2412), noAttributes);
        Log = new MathMLElement(mathMLNamespace, nameTable.Add("log", 2443), noAttributes);
        LogBase = new MathMLElement(mathMLNamespace, nameTable.Add("logbase", 2444), noAttributes);
        LowLimit = new MathMLElement(mathMLNamespace, nameTable.Add("lowlimit", 2453), noAttributes);
        Lt = new MathMLElement(mathMLNamespace, nameTable.Add("lt", 2461), noAttributes);
        MAction = new MathMLElement(mathMLNamespace, nameTable.Add("maction", 2486), noAttributes);
        MAlignGroup = new MathMLElement(mathMLNamespace, nameTable.Add("maligngroup", 2498), noAttributes);
        MAlignMark = new MathMLElement(mathMLNamespace, nameTable.Add("malignmark", 2499), noAttributes);
        Math = new MathMLElement(mathMLNamespace, nameTable.Add("math", 2554), noAttributes);
        Matrix = new MathMLElement(mathMLNamespace, nameTable.Add("matrix", 2562), noAttributes);
        MatrixRow = new MathMLElement(mathMLNamespace, nameTable.Add("matrixrow", 2563), noAttributes);
        Max = new MathMLElement(mathMLNamespace, nameTable.Add("max", 2564), noAttributes);
        Mean = new MathMLElement(mathMLNamespace, nameTable.Add("mean", 2592), noAttributes);
        Median = new MathMLElement(mathMLNamespace, nameTable.Add("median", 2600), noAttributes);
        MEnclose = new MathMLElement(mathMLNamespace, nameTable.Add("menclose", 2610), noAttributes);
        MError = new MathMLElement(mathMLNamespace, nameTable.Add("merror", 2620), noAttributes);
        MFenced = new MathMLElement(mathMLNamespace, nameTable.Add("mfenced", 2629), noAttributes);
        MFrac = new MathMLElement(mathMLNamespace, nameTable.Add("mfrac", 2630), noAttributes);
        MGlyph = new MathMLElement(mathMLNamespace, nameTable.Add("mglyph", 2631), noAttributes);
        MI = new MathMLElement(mathMLNamespace, nameTable.Add("mi", 2632), noAttributes);
        Min = new MathMLElement(mathMLNamespace, nameTable.Add("min", 2634), noAttributes);
        Minus = new MathMLElement(mathMLNamespace, nameTable.Add("minus", 2655), noAttributes);
        MLabeledTr = new MathMLElement(mathMLNamespace, nameTable.Add("mlabeledtr", 2670), noAttributes);
        MMultiScripts = new MathMLElement(mathMLNamespace, nameTable.Add("mmultiscripts", 2672), noAttributes);
        MN = new MathMLElement(mathMLNamespace, nameTable.Add("mn", 2673), noAttributes);
        MO = new MathMLElement(mathMLNamespace, nameTable.Add("mo", 2674), noAttributes);
        ModeElement = new MathMLElement(mathMLNamespace, nameTable.Add("mode", 2676), noAttributes);
        Moment = new MathMLElement(mathMLNamespace, nameTable.Add("moment", 2680), noAttributes);
        MomentAbout = new MathMLElement(mathMLNamespace, nameTable.Add("momentabout", 2681), noAttributes);
        MOver = new MathMLElement(mathMLNamespace, nameTable.Add("mover", 2691), noAttributes);
        MPadded = new MathMLElement(mathMLNamespace, nameTable.Add("mpadded", 2699), noAttributes);
        MPhantom = new MathMLElement(mathMLNamespace, nameTable.Add("mphantom", 2702), noAttributes);
        MPrescripts = new MathMLElement(mathMLNamespace, nameTable.Add("mprescripts", 2705), noAttributes);
        MRoot = new MathMLElement(mathMLNamespace, nameTable.Add("mroot", 2708), noAttributes);
        MRow = new MathMLElement(mathMLNamespace, nameTable.Add("mrow", 2709), noAttributes);
        MS = new MathMLElement(mathMLNamespace, nameTable.Add("ms", 2711), noAttributes);
        MSpace = new MathMLElement(mathMLNamespace, nameTable.Add("mspace", 2713), noAttributes);
        MSqrt = new MathMLElement(mathMLNamespace, nameTable.Add("msqrt", 2727), noAttributes);
        MStyle = new MathMLElement(mathMLNamespace, nameTable.Add("mstyle", 2728), noAttributes);
        MSub = new MathMLElement(mathMLNamespace, nameTable.Add("msub", 2729), noAttributes);
        MSubSup = new MathMLElement(mathMLNamespace, nameTable.Add("msubsup", 2730), noAttributes);
        MSup = new MathMLElement(mathMLNamespace, nameTable.Add("msup", 2731), noAttributes);
        MTable = new MathMLElement(mathMLNamespace, nameTable.Add("mtable", 2732), noAttributes);
        MTd = new MathMLElement(mathMLNamespace, nameTable.Add("mtd", 2733), noAttributes);
        MText = new MathMLElement(mathMLNamespace, nameTable.Add("mtext", 2734), noAttributes);
        MTr = new MathMLElement(mathMLNamespace, nameTable.Add("mtr", 2735), noAttributes);
        MUnder = new MathMLElement(mathMLNamespace, nameTable.Add("munder", 2750), noAttributes);
        MUnderOver = new MathMLElement(mathMLNamespace, nameTable.Add("munderover", 2751), noAttributes);
        NaturalNumbers = new MathMLElement(mathMLNamespace, nameTable.Add("naturalnumbers", 2766), noAttributes);
        Neq = new MathMLElement(mathMLNamespace, nameTable.Add("neq", 2770), noAttributes);
        None = new MathMLElement(mathMLNamespace, nameTable.Add("none", 2811), noAttributes);
        Not = new MathMLElement(mathMLNamespace, nameTable.Add("not", 2827), noAttributes);
        NotANumber = new MathMLElement(mathMLNamespace, nameTable.Add("notanumber", 2829), noAttributes);
        NotIn = new MathMLElement(mathMLNamespace, nameTable.Add("notin", 2842), noAttributes);
        NotPrSubset = new MathMLElement(mathMLNamespace, nameTable.Add("notprsubset", 2843), noAttributes);
        NotSubset = new MathMLElement(mathMLNamespace, nameTable.Add("notsubset", 2844), noAttributes);
        Or = new MathMLElement(mathMLNamespace, nameTable.Add("or", 2996), noAttributes);
        Otherwise = new MathMLElement(mathMLNamespace, nameTable.Add("otherwise", 3010), noAttributes);
        OuterProduct = new MathMLElement(mathMLNamespace, nameTable.Add("outerproduct", 3011), noAttributes);
        PartialDiff = new MathMLElement(mathMLNamespace, nameTable.Add("partialdiff", 3101), noAttributes);
        Pi = new MathMLElement(mathMLNamespace, nameTable.Add("pi", 3160), noAttributes);
        Piece = new MathMLElement(mathMLNamespace, nameTable.Add("piece", 3170), noAttributes);
        Piecewise = new MathMLElement(mathMLNamespace, nameTable.Add("piecewise", 3171), noAttributes);
        Plus = new MathMLElement(mathMLNamespace, nameTable.Add("plus", 3206), noAttributes);
        Power = new MathMLElement(mathMLNamespace, nameTable.Add("power", 3222), noAttributes);
        Primes = new MathMLElement(mathMLNamespace, nameTable.Add("primes", 3265), noAttributes);
        Product = new MathMLElement(mathMLNamespace, nameTable.Add("product", 3285), noAttributes);
        PrSubset = new MathMLElement(mathMLNamespace, nameTable.Add("prsubset", 3315), noAttributes);
        Quotient = new MathMLElement(mathMLNamespace, nameTable.Add("quotient", 3353), noAttributes);
        Rationals = new MathMLElement(mathMLNamespace, nameTable.Add("rationals", 3378), noAttributes);
        Real = new MathMLElement(mathMLNamespace, nameTable.Add("real", 3390), noAttributes);
        Reals = new MathMLElement(mathMLNamespace, nameTable.Add("reals", 3391), noAttributes);
        Reln = new MathMLElement(mathMLNamespace, nameTable.Add("reln", 3461), noAttributes);
        Rem = new MathMLElement(mathMLNamespace, nameTable.Add("rem", 3466), noAttributes);
        Root = new MathMLElement(mathMLNamespace, nameTable.Add("root", 3532), noAttributes);
        ScalarProduct = new MathMLElement(mathMLNamespace, nameTable.Add("scalarproduct", 3628), noAttributes);
        Sdev = new MathMLElement(mathMLNamespace, nameTable.Add("sdev", 3672), noAttributes);
        Sec = new MathMLElement(mathMLNamespace, nameTable.Add("sec", 3677), noAttributes);
        Sech = new MathMLElement(mathMLNamespace, nameTable.Add("sech", 3679), noAttributes);
        Selector = new MathMLElement(mathMLNamespace, nameTable.Add("selector", 3697), noAttributes);
        Semantics = new MathMLElement(mathMLNamespace, nameTable.Add("semantics", 3700), noAttributes);
        Sep = new MathMLElement(mathMLNamespace, nameTable.Add("sep", 3704), noAttributes);
        Set = new MathMLElement(mathMLNamespace, nameTable.Add("set", 3726), noAttributes);
        SetDiff = new MathMLElement(mathMLNamespace, nameTable.Add("setdiff", 3728), noAttributes);
        Sin = new MathMLElement(mathMLNamespace, nameTable.Add("sin", 3874), noAttributes);
        Sinh = new MathMLElement(mathMLNamespace, nameTable.Add("sinh", 3880), noAttributes);
        Subset = new MathMLElement(mathMLNamespace, nameTable.Add("subset", 4151), noAttributes);
        Sum = new MathMLElement(mathMLNamespace, nameTable.Add("sum", 4162), noAttributes);
        Tan = new MathMLElement(mathMLNamespace, nameTable.Add("tan", 4251), noAttributes);
        Tanh = new MathMLElement(mathMLNamespace, nameTable.Add("tanh", 4252), noAttributes);
        TendsTo = new MathMLElement(mathMLNamespace, nameTable.Add("tendsto", 4309), noAttributes);
        Times = new MathMLElement(mathMLNamespace, nameTable.Add("times", 4384), noAttributes);
        Transpose = new MathMLElement(mathMLNamespace, nameTable.Add("transpose", 4437), noAttributes);
        True = new MathMLElement(mathMLNamespace, nameTable.Add("true", 4426), noAttributes);
        Union = new MathMLElement(mathMLNamespace, nameTable.Add("union", 4514), noAttributes);
        UpLimit = new MathMLElement(mathMLNamespace, nameTable.Add("uplimit", 4534), noAttributes);
        Variance = new MathMLElement(mathMLNamespace, nameTable.Add("variance", 4604), noAttributes);
        Vector = new MathMLElement(mathMLNamespace, nameTable.Add("vector", 4612), noAttributes);
        VectorProduct = new MathMLElement(mathMLNamespace, nameTable.Add("vectorproduct", 4613), noAttributes);
        Xor = new MathMLElement(mathMLNamespace, nameTable.Add("xor", 4774), noAttributes);
        //attribute names shared by two definitions
        Tag rowAlignName = nameTable.Add("rowalign", 3547);
        // Each of these shared names is interned once into a local. Both definitions built on that
        // name therefore receive the same Tag object, rather than each calling Add separately.
        Tag columnAlignName = nameTable.Add("columnalign", 827);
        Tag groupAlignName = nameTable.Add("groupalign", 1860);
        Tag typeName = nameTable.Add("type", 4472);

        //assigning attributes
        Accent = new BooleanAttribute(noNamespace, nameTable.Add("accent", 18));
        // Eleven names are built as BooleanAttribute: accent, accentunder, bevelled, equalcolumns,
        // equalrows, fence, largeop, movablelimits, separator, stretchy and symmetric. Accent and
        // AccentUnder are also listed on their own on mover, munder and munderover.
        AccentUnder = new BooleanAttribute(noNamespace, nameTable.Add("accentunder", 27));
        // Names with no specialised class become plain AttributeDefinition objects. These are
        // actiontype, alt, altimg, alttext, baseline, class, close, definitionURL, encoding, href,
        // id, lquote, macros, name, open, other, overflow, rquote, separators, style, type and
        // xref.
        ActionType = new AttributeDefinition(noNamespace, nameTable.Add("actiontype", 37));
        Align = new AlignAttribute(noNamespace, nameTable.Add("align", 83));
        AlignmentScope = new AlignmentScopeAttribute(noNamespace, nameTable.Add("alignmentscope", 88));
        Alt = new AttributeDefinition(noNamespace, nameTable.Add("alt", 123));
        AltImg = new AttributeDefinition(noNamespace, nameTable.Add("altimg", 131));
        AltText = new AttributeDefinition(noNamespace, nameTable.Add("alttext", 134));
        // Assigned from the PropertyTable argument instead of being constructed here, so this
        // field refers to whatever object that table's Background member holds.
        ContextAttribute = properties.Background;
        Base = new BaseAttribute(noNamespace, nameTable.Add("base", 331));
        Baseline = new AttributeDefinition(noNamespace, nameTable.Add("baseline", 337));
        Bevelled = new BooleanAttribute(noNamespace, nameTable.Add("bevelled", 364));
        Class = new AttributeDefinition(noNamespace, nameTable.Add("class", 710));
        Close = new AttributeDefinition(noNamespace, nameTable.Add("close", 735));
        Closure = new PageBoundaryAttribute(noNamespace, nameTable.Add("closure", 736));
        color = new ColorAttribute(noNamespace, nameTable.Add("color", 793));
        // Passing a literal null as the namespace gives the same value as noNamespace, which is
        // null too. The same applies to the columnspan, denomalign, linethickness, numalign,
        // rowalign, rowspan and scriptsizemultiplier lines.
        ColumnAlign = new AlignValuesAttribute(null, columnAlignName);
        ColumnAlignValues = new ColumnAlignListAttribute(noNamespace, columnAlignName);
        ColumnLines = new LinesAttribute(noNamespace, nameTable.Add("columnlines", 828));
        ColumnSpacing = new ColumnSpacingAttribute(noNamespace, nameTable.Add("columnspacing", 831));
        ColumnSpan = new DisplayAttribute(null, nameTable.Add("columnspan", 832));
        ColumnWidth = new ColumnWidthAttribute(noNamespace, nameTable.Add("columnwidth", 833));
        DefinitionUrl = new AttributeDefinition(noNamespace, nameTable.Add("definitionURL", 1146));
        DenomAlign = new AlignValuesAttribute(null, nameTable.Add("denomalign", 1175));
        // FallbackValueAttribute takes a NumberAttribute as its third argument. Depth, height,
        // subscriptshift and superscriptshift pass none, while scriptminsize and the seven named
        // math spaces pass a concrete length. The cast fixes the static type of the null as
        // NumberAttribute for the constructor call.
        Depth = new FallbackValueAttribute(noNamespace, nameTable.Add("depth", 1178), (NumberAttribute)null);
        Display = new EnumAttribute(noNamespace, nameTable.Add("display", 1237));
        DisplayStyle = new DisplayStyleAttribute(noNamespace, nameTable.Add("displaystyle", 1246));
        Edge = new EdgeAttribute(noNamespace, nameTable.Add("edge", 1391));
        Encoding = new AttributeDefinition(noNamespace, nameTable.Add("encoding", 1438));
        EqualColumns = new BooleanAttribute(noNamespace, nameTable.Add("equalcolumns", 1474));
        EqualRows = new BooleanAttribute(noNamespace, nameTable.Add("equalrows", 1475));
        Fence = new BooleanAttribute(noNamespace, nameTable.Add("fence", 1559));
        FontFamily = new FontFaceAttribute(noNamespace, nameTable.Add("fontfamily", 1715));
        FontSize = new FontSizeAttribute(noNamespace, nameTable.Add("fontsize", 1722));
        FontStyle = new FontStyleAttribute(noNamespace, nameTable.Add("fontstyle", 1723));
        FontWeight = new FontWeightAttribute(noNamespace, nameTable.Add("fontweight", 1725));
        Form = new FormAttribute(noNamespace, nameTable.Add("form", 1751));
        Frame = new FrameAttribute(noNamespace, nameTable.Add("frame", 1774));
        FrameSpacing = new FrameSpacingAttribute(noNamespace, nameTable.Add("framespacing", 1781));
        GroupAlign = new GroupAlignAttribute(noNamespace, groupAlignName);
        GroupAlignValues = new AlignmentAttribute(noNamespace, groupAlignName);
        Height = new FallbackValueAttribute(noNamespace, nameTable.Add("height", 1935), (NumberAttribute)null);
        Href = new AttributeDefinition(noNamespace, nameTable.Add("href", 2002));
        Id = new AttributeDefinition(noNamespace, nameTable.Add("id", 2049));
        // (DefaultValue2)null is a null typed as IntegerAttribute through the alias. Index and
        // scriptlevel pass it, while selection passes an IntegerAttribute built from 1 instead.
        Index = new IntegerAttribute(noNamespace, nameTable.Add("index", 2100), (DefaultValue2)null);
        LargeOp = new BooleanAttribute(noNamespace, nameTable.Add("largeop", 2258));
        LineBreak = new LineBreakAttribute(noNamespace, nameTable.Add("linebreak", 2367));
        LineThickness = new LineThicknessAttribute(null, nameTable.Add("linethickness", 2377));
        LeftQuote = new AttributeDefinition(noNamespace, nameTable.Add("lquote", 2456));
        LeftSpace = new SpaceAttribute(noNamespace, nameTable.Add("lspace", 2459));
        Macros = new AttributeDefinition(noNamespace, nameTable.Add("macros", 2484));
        MathBackground = new ColorAttribute(noNamespace, nameTable.Add("mathbackground", 2555));
        MathColor = new ColorAttribute(noNamespace, nameTable.Add("mathcolor", 2556));
        MathSize = new MathSizeAttribute(noNamespace, nameTable.Add("mathsize", 2560));
        MathVariant = new MathVariantAttribute(noNamespace, nameTable.Add("mathvariant", 2561));
        MaxSize = new MaxSizeAttribute(noNamespace, nameTable.Add("maxsize", 2579));
        // The seven named spaces step by one eighteenth of an em, written to six significant
        // digits. Veryverythin is 1/18 = 0.0555556, verythin 2/18 = 0.111111, thin 3/18 =
        // 0.166667, and medium here 4/18 = 0.222222. Thick is 5/18 = 0.277778, verythick 6/18 =
        // 0.333333, and veryverythick 7/18 = 0.388889.
        MediumMathSpace = new FallbackValueAttribute(noNamespace, nameTable.Add("mediummathspace", 2604), new NumberAttribute(0.222222, LengthUnit.Em));
        MinLabelSpacing = new MinLabelSpacingAttribute(noNamespace, nameTable.Add("minlabelspacing", 2642));
        MinSize = new MinSizeAttribute(noNamespace, nameTable.Add("minsize", 2652));
        // Display and Mode are the two EnumAttribute objects. Both enter only through
        // mathCommonAttributes, so math is the only element in this schema that lists them.
        Mode = new EnumAttribute(noNamespace, nameTable.Add("mode", 2676));
        MovableLimits = new BooleanAttribute(noNamespace, nameTable.Add("movablelimits", 2687));
        Name = new AttributeDefinition(noNamespace, nameTable.Add("name", 2755));
        NArgs = new NArgsAttribute(noNamespace, nameTable.Add("nargs", 2762));
        NumAlign = new AlignValuesAttribute(null, nameTable.Add("numalign", 2856));
        Occurrence = new OccurrenceAttribute(noNamespace, nameTable.Add("occurrence", 2897));
        Open = new AttributeDefinition(noNamespace, nameTable.Add("open", 2990));
        Order = new OrderAttribute(noNamespace, nameTable.Add("order", 2997));
        Other = new AttributeDefinition(noNamespace, nameTable.Add("other", 3008));
        Overflow = new AttributeDefinition(noNamespace, nameTable.Add("overflow", 3026));
        RowAlign = new RowAlignAttribute(null, rowAlignName);
        RowAlignValues = new RowAlignValuesAttribute(noNamespace, rowAlignName);
        RowLines = new LinesAttribute(noNamespace, nameTable.Add("rowlines", 3558));
        RowSpacing = new RowSpacingAttribute(noNamespace, nameTable.Add("rowspacing", 3563));
        RowSpan = new DisplayAttribute(null, nameTable.Add("rowspan", 3564));
        RightQuote = new AttributeDefinition(noNamespace, nameTable.Add("rquote", 3571));
        RightSpace = new SpaceAttribute(noNamespace, nameTable.Add("rspace", 3585));
        Scope = new ScopeAttribute(noNamespace, nameTable.Add("scope", 3653));
        ScriptLevel = new IntegerAttribute(noNamespace, nameTable.Add("scriptlevel", 3663), (DefaultValue2)null);
        // Unlike the math spaces, scriptminsize carries a length in points, 8 pt, not a fraction
        // of an em.
        ScriptMinSize = new FallbackValueAttribute(noNamespace, nameTable.Add("scriptminsize", 3665), new NumberAttribute(8.0, LengthUnit.Pt));
        // Built as a PositionAttribute whose NumberAttribute has LengthUnit.None, so 0.71 is a
        // bare factor rather than a length. mstyle lists it next to scriptlevel and scriptminsize.
        ScriptSizeMultiplier = new PositionAttribute(null, nameTable.Add("scriptsizemultiplier", 3666), new NumberAttribute(0.71, LengthUnit.None));
        Selection = new IntegerAttribute(noNamespace, nameTable.Add("selection", 3694), new DefaultValue2(1));
        Separator = new BooleanAttribute(noNamespace, nameTable.Add("separator", 3705));
        Separators = new AttributeDefinition(noNamespace, nameTable.Add("separators", 3706));
        Side = new PageSideAttribute(noNamespace, nameTable.Add("side", 3864));
        Stretchy = new BooleanAttribute(noNamespace, nameTable.Add("stretchy", 4091));
        Style = new AttributeDefinition(noNamespace, nameTable.Add("style", 4127));
        SubscriptShift = new FallbackValueAttribute(noNamespace, nameTable.Add("subscriptshift", 4150), (NumberAttribute)null);
        SuperscriptShift = new FallbackValueAttribute(noNamespace, nameTable.Add("superscriptshift", 4169), (NumberAttribute)null);
        Symmetric = new BooleanAttribute(noNamespace, nameTable.Add("symmetric", 4197));
        ThickMathSpace = new FallbackValueAttribute(noNamespace, nameTable.Add("thickmathspace", 4369), new NumberAttribute(0.277778, LengthUnit.Em));
        ThinMathSpace = new FallbackValueAttribute(noNamespace, nameTable.Add("thinmathspace", 4372), new NumberAttribute(0.166667, LengthUnit.Em));
        Type = new AttributeDefinition(noNamespace, typeName);
        TypeValues = new Dalronia.Xml.n41F2.Attributes.TypeValuesAttribute(noNamespace, typeName);
        VeryThickMathSpace = new FallbackValueAttribute(noNamespace, nameTable.Add("verythickmathspace", 4636), new NumberAttribute(0.333333, LengthUnit.Em));
        VeryThinMathSpace = new FallbackValueAttribute(noNamespace, nameTable.Add("verythinmathspace", 4637), new NumberAttribute(0.111111, LengthUnit.Em));
        VeryVeryThickMathSpace = new FallbackValueAttribute(noNamespace, nameTable.Add("veryverythickmathspace", 4638), new NumberAttribute(0.388889, LengthUnit.Em));
        VeryVeryThinMathSpace = new FallbackValueAttribute(noNamespace, nameTable.Add("veryverythinmathspace", 4639), new NumberAttribute(0.0555556, LengthUnit.Em));
        Width = new WidthAttribute(noNamespace, nameTable.Add("width", 4696));
        Xref = new AttributeDefinition(noNamespace, nameTable.Add("xref", 4777));

        // The groups below are arrays of definition references, so elements that list the same
        // group share the same definition objects. Every element given attributes here receives
        // commonAttributes except mglyph, malignmark and math. Its members are href, TypeValues,
        // class, style, id, xref and other.
        AttributeDefinition[] commonAttributes = { Href, TypeValues, Class, Style, Id, Xref, Other };
        // Font and colour names for the token elements. mi, mn, mo, ms and mtext take this group
        // on top of commonAttributes.
        AttributeDefinition[] tokenAttributes = { FontSize, FontWeight, FontStyle, FontFamily, color, MathVariant, MathSize, MathColor, MathBackground };
        // Only mo takes this whole group, but some of its members are reused elsewhere. Accent
        // also appears on its own on mover and munderover, and lspace on its own on mpadded.
        AttributeDefinition[] operatorAttributes = { Form, Fence, Separator, LeftSpace, RightSpace, Stretchy, Symmetric, MaxSize, MinSize, LargeOp, MovableLimits, Accent };
        // Width, height and depth for mpadded and mspace. Width is the same WidthAttribute object
        // that tableAttributes holds, and Height is the same FallbackValueAttribute that
        // mathAttributes holds.
        AttributeDefinition[] sizeAttributes = { Width, Height, Depth };
        // Everything mtable accepts beyond commonAttributes. It includes the list forms
        // RowAlignValues, ColumnAlignValues and GroupAlignValues, and the DisplayStyle object that
        // mstyle lists as well.
        AttributeDefinition[] tableAttributes = { Align, RowAlignValues, ColumnAlignValues, ColumnWidth, GroupAlignValues, AlignmentScope, Side, RowSpacing, ColumnSpacing, RowLines, ColumnLines, Width, Frame, FrameSpacing, MinLabelSpacing, EqualRows, EqualColumns, DisplayStyle };
        // Differs from commonAttributes in two ways: it uses Type instead of TypeValues for the
        // shared type tag, and it adds macros, mode and display. math takes this group and does
        // not take commonAttributes.
        AttributeDefinition[] mathCommonAttributes = { Href, Type, Class, Style, Id, Xref, Other, Macros, Mode, Display };
        // Only math uses this group, so name, baseline, overflow, altimg and alttext are listed on
        // no other element. Height and width reach math through it.
        AttributeDefinition[] mathAttributes = { Name, Height, Width, Baseline, Overflow, AltImg, AltText };

        //attributes accepted by each element
        Abs.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        // SetAttributes receives one of three shapes: a single group array, an AttributeName[] of
        // single definitions, or an object[] mixing group arrays with single definitions. Most
        // content operators, such as abs and and, take commonAttributes plus definitionURL and
        // encoding in that last form.
        And.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Annotation.SetAttributes(new object[] { commonAttributes, Encoding });
        AnnotationXml.SetAttributes(new object[] { commonAttributes, Encoding });
        // Elements that need nothing beyond the common set pass commonAttributes directly as the
        // array. Examples are apply, bvar, condition, lambda, matrix, vector, mrow, msqrt and
        // mphantom.
        Apply.SetAttributes(commonAttributes);
        Approx.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        ArcCos.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        ArcCosh.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        ArcCot.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        ArcCoth.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        ArcCsc.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        ArcCsch.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        ArcSec.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        ArcSech.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        ArcSin.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        ArcSinh.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        ArcTan.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        ArcTanh.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Arg.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        BVar.SetAttributes(commonAttributes);
        Card.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        CartesianProduct.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Ceiling.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Ci.SetAttributes(new object[] { commonAttributes, Type, DefinitionUrl, Encoding });
        // cn extends the ci list with Base, a BaseAttribute, placed between Type and
        // definitionURL. Base is listed on no other element.
        Cn.SetAttributes(new object[] { commonAttributes, Type, Base, DefinitionUrl, Encoding });
        Codomain.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Complexes.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Compose.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Condition.SetAttributes(commonAttributes);
        Conjugate.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Cos.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Cosh.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Cot.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Coth.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Csc.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Csch.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        CSymbol.SetAttributes(new object[] { commonAttributes, Encoding, Type, DefinitionUrl });
        Curl.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        // declare adds Type plus Scope, NArgs and Occurrence to the common set. Those three
        // specialised definitions are listed on no other element.
        Declare.SetAttributes(new object[] { commonAttributes, Type, Scope, NArgs, Occurrence, DefinitionUrl, Encoding });
        Degree.SetAttributes(commonAttributes);
        Determinant.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Diff.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Divergence.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Divide.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Domain.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        DomainOfApplication.SetAttributes(commonAttributes);
        EmptySet.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Eq.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Equivalent.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        EulerGamma.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Exists.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Exp.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        ExponentialE.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Factorial.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        FactorOf.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        False.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Floor.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Fn.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        ForAll.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Gcd.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Geq.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Grad.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Gt.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Ident.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Image.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Imaginary.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        ImaginaryI.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Implies.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        In.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Infinity.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Int.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Integers.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Intersect.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        // interval takes closure, a PageBoundaryAttribute, in place of definitionURL and encoding.
        // list does the same with order, and set with Type.
        Interval.SetAttributes(new object[] { commonAttributes, Closure });
        Inverse.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Lambda.SetAttributes(commonAttributes);
        Laplacian.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Lcm.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Leq.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Limit.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        List.SetAttributes(new object[] { commonAttributes, Order });
        Ln.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Log.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        LogBase.SetAttributes(commonAttributes);
        LowLimit.SetAttributes(commonAttributes);
        Lt.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        MAction.SetAttributes(new object[] { commonAttributes, ActionType, Selection });
        // maligngroup gets GroupAlign, the GroupAlignAttribute built on the groupalign tag. mtable
        // gets GroupAlignValues, an AlignmentAttribute on that same tag, through tableAttributes.
        // The one attribute name is therefore handled by a different class on each of those
        // elements.
        MAlignGroup.SetAttributes(new object[] { commonAttributes, GroupAlign });
        // malignmark and mglyph pass an AttributeName[] of single definitions and no
        // commonAttributes. Edge is thus the only definition malignmark lists.
        MAlignMark.SetAttributes(new AttributeName[] { Edge });
        Math.SetAttributes(new object[] { mathCommonAttributes, mathAttributes });
        Matrix.SetAttributes(commonAttributes);
        MatrixRow.SetAttributes(commonAttributes);
        Max.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Mean.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Median.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        MError.SetAttributes(commonAttributes);
        MFenced.SetAttributes(new object[] { commonAttributes, Open, Close, Separators });
        MFrac.SetAttributes(new object[] { commonAttributes, LineThickness, NumAlign, DenomAlign, Bevelled });
        // mglyph lists alt, fontfamily and index. FontFamily is the same FontFaceAttribute object
        // that tokenAttributes holds for mi, mn, mo, ms and mtext.
        MGlyph.SetAttributes(new AttributeName[] { Alt, FontFamily, Index });
        MI.SetAttributes(new object[] { commonAttributes, tokenAttributes });
        Min.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Minus.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        MMultiScripts.SetAttributes(new object[] { commonAttributes, SubscriptShift, SuperscriptShift });
        MN.SetAttributes(new object[] { commonAttributes, tokenAttributes });
        // mo stacks commonAttributes, tokenAttributes and operatorAttributes. That gives it 7 + 9
        // + 12 = 28 entries, the largest set among the token elements; ms, for comparison, has 7 +
        // 9 + 2 = 18.
        MO.SetAttributes(new object[] { commonAttributes, tokenAttributes, operatorAttributes });
        ModeElement.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Moment.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        MomentAbout.SetAttributes(commonAttributes);
        MOver.SetAttributes(new object[] { commonAttributes, Accent });
        // mpadded takes width, height and depth through sizeAttributes, and lspace on its own.
        // rspace, the other SpaceAttribute, reaches an element only through operatorAttributes on
        // mo.
        MPadded.SetAttributes(new object[] { commonAttributes, sizeAttributes, LeftSpace });
        MPhantom.SetAttributes(commonAttributes);
        MRoot.SetAttributes(commonAttributes);
        MRow.SetAttributes(commonAttributes);
        MS.SetAttributes(new object[] { commonAttributes, tokenAttributes, LeftQuote, RightQuote });
        // mspace names its groups in a different order from the other elements: sizeAttributes
        // first, then linebreak, then commonAttributes. Linebreak is listed on no other element.
        MSpace.SetAttributes(new object[] { sizeAttributes, LineBreak, commonAttributes });
        MSqrt.SetAttributes(commonAttributes);
        // mstyle carries scriptlevel, scriptsizemultiplier, scriptminsize and all seven named math
        // spaces, none of which is listed on another element. It also carries displaystyle, which
        // tableAttributes holds as well.
        MStyle.SetAttributes(new object[] { commonAttributes, ScriptLevel, DisplayStyle, ScriptSizeMultiplier, ScriptMinSize, VeryVeryThinMathSpace, VeryThinMathSpace, ThinMathSpace, MediumMathSpace, ThickMathSpace, VeryThickMathSpace, VeryVeryThickMathSpace });
        MSub.SetAttributes(new object[] { commonAttributes, SubscriptShift });
        MSubSup.SetAttributes(new object[] { commonAttributes, SubscriptShift, SuperscriptShift });
        MSup.SetAttributes(new object[] { commonAttributes, SuperscriptShift });
        MTable.SetAttributes(new object[] { commonAttributes, tableAttributes });
        MText.SetAttributes(new object[] { commonAttributes, tokenAttributes });
        MUnder.SetAttributes(new object[] { commonAttributes, AccentUnder });
        MUnderOver.SetAttributes(new object[] { commonAttributes, Accent, AccentUnder });
        NaturalNumbers.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Neq.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Not.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        NotANumber.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        NotIn.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        NotPrSubset.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        NotSubset.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Or.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Otherwise.SetAttributes(commonAttributes);
        OuterProduct.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        PartialDiff.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Pi.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Piece.SetAttributes(commonAttributes);
        Piecewise.SetAttributes(commonAttributes);
        Plus.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Power.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Primes.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Product.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        PrSubset.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Quotient.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Rationals.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Real.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Reals.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Reln.SetAttributes(commonAttributes);
        Rem.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Root.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        ScalarProduct.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Sdev.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Sec.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Sech.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Selector.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Semantics.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Set.SetAttributes(new object[] { commonAttributes, Type });
        SetDiff.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Sin.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Sinh.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Subset.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Sum.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Tan.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Tanh.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        // tendsto takes the usual definitionURL and encoding and adds Type after them. Together
        // with TypeValues from commonAttributes, it lists two definitions for the type name.
        TendsTo.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding, Type });
        Times.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Transpose.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        True.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Union.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        UpLimit.SetAttributes(commonAttributes);
        Variance.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Vector.SetAttributes(commonAttributes);
        VectorProduct.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });
        Xor.SetAttributes(new object[] { commonAttributes, DefinitionUrl, Encoding });

        //groups of allowed child elements
        MathMLElement[] textContent = { PcData, MGlyph };
        // The groups below are arrays of element references. Editing one group changes nothing in
        // another, even where their members match. presentationElements has 27 presentation
        // elements and is used only inside child lists: with textContent for ci and csymbol, and
        // with textContent and sep for cn.
        MathMLElement[] presentationElements = { MI, MN, MO, MText, MS, MSpace, MRow, MFrac, MSqrt, MRoot, MEnclose, MStyle, MError, MPadded, MPhantom, MFenced, MSub, MSup, MSubSup, MUnder, MOver, MUnderOver, MMultiScripts, MTable, MAlignGroup, MAlignMark, MAction };
        // The content-markup child group. It is shared by apply, reln, lambda, condition, declare,
        // interval, set, list, vector, matrix, matrixrow, piece, otherwise and fn. It also serves
        // bvar, lowlimit, uplimit, degree, logbase, momentabout and domainofapplication, and it
        // holds no member of presentationElements.
        MathMLElement[] contentElements = { Abs, And, Annotation, AnnotationXml, Apply, ArcCos, ArcCosh, ArcCot, ArcCoth, ArcCsc, ArcCsch, ArcSec, ArcSech, ArcSin, ArcSinh, ArcTan, ArcTanh, Arg, BVar, Card, CartesianProduct, Ceiling, Ci, Cn, Codomain, Complexes, Compose, Condition, Conjugate, Cos, Cosh, Cot, Coth, Csc, Csch, CSymbol, Curl, Declare, Degree, Determinant, Diff, Divergence, Divide, Domain, DomainOfApplication, EmptySet, EulerGamma, Exists, Exp, ExponentialE, Factorial, FactorOf, False, Floor, Fn, ForAll, Gcd, Grad, Ident, Image, Imaginary, ImaginaryI, Implies, In, Infinity, Int, Integers, Intersect, Interval, Inverse, Lambda, Laplacian, Lcm, Limit, List, Ln, Log, LogBase, LowLimit, Matrix, MatrixRow, Max, Mean, Median, Min, Minus, ModeElement, Moment, MomentAbout, NaturalNumbers, Neq, Not, NotANumber, NotIn, NotPrSubset, NotSubset, Or, OuterProduct, PartialDiff, Pi, Piecewise, Plus, Power, Primes, Product, Quotient, Rationals, Real, Reals, Reln, Rem, Root, ScalarProduct, Sdev, Sec, Sech, Selector, Semantics, Sep, Set, SetDiff, Sin, Sinh, Sum, Tan, Tanh, TendsTo, Times, Transpose, True, Union, UpLimit, Variance, Vector, VectorProduct, Xor };
        // Exactly the members of contentElements merged with the 27 members of
        // presentationElements, in alphabetical order; only semantics uses it. Because it is a
        // separate literal, a name added to either source group must also be added here by hand
        // for the sets to keep matching.
        MathMLElement[] semanticsContent = { Abs, And, Annotation, AnnotationXml, Apply, ArcCos, ArcCosh, ArcCot, ArcCoth, ArcCsc, ArcCsch, ArcSec, ArcSech, ArcSin, ArcSinh, ArcTan, ArcTanh, Arg, BVar, Card, CartesianProduct, Ceiling, Ci, Cn, Codomain, Complexes, Compose, Condition, Conjugate, Cos, Cosh, Cot, Coth, Csc, Csch, CSymbol, Curl, Declare, Degree, Determinant, Diff, Divergence, Divide, Domain, DomainOfApplication, EmptySet, EulerGamma, Exists, Exp, ExponentialE, Factorial, FactorOf, False, Floor, Fn, ForAll, Gcd, Grad, Ident, Image, Imaginary, ImaginaryI, Implies, In, Infinity, Int, Integers, Intersect, Interval, Inverse, Lambda, Laplacian, Lcm, Limit, List, Ln, Log, LogBase, LowLimit, MAction, MAlignGroup, MAlignMark, Matrix, MatrixRow, Max, Mean, Median, MEnclose, MError, MFenced, MFrac, MI, Min, Minus, MMultiScripts, MN, MO, ModeElement, Moment, MomentAbout, MOver, MPadded, MPhantom, MRoot, MRow, MS, MSpace, MSqrt, MStyle, MSub, MSubSup, MSup, MTable, MText, MUnder, MUnderOver, NaturalNumbers, Neq, Not, NotANumber, NotIn, NotPrSubset, NotSubset, Or, OuterProduct, PartialDiff, Pi, Piecewise, Plus, Power, Primes, Product, Quotient, Rationals, Real, Reals, Reln, Rem, Root, ScalarProduct, Sdev, Sec, Sech, Selector, Semantics, Sep, Set, SetDiff, Sin, Sinh, Sum, Tan, Tanh, TendsTo, Times, Transpose, True, Union, UpLimit, Variance, Vector, VectorProduct, Xor };
        // annotation accepts only PcData, through this one-member group.
        MathMLElement[] pcDataOnly = { PcData };
        // presentationElements plus mprescripts and none, 29 members in alphabetical order. It is
        // the child group of mstyle, merror, mphantom, mrow, mfrac, msqrt, menclose, mroot, the
        // script and under/over elements, mtd, maction, mfenced and mpadded. So each of those
        // accepts mprescripts and none.
        MathMLElement[] presentationContent = { MAction, MAlignGroup, MAlignMark, MEnclose, MError, MFenced, MFrac, MI, MMultiScripts, MN, MO, MOver, MPadded, MPhantom, MPrescripts, MRoot, MRow, MS, MSpace, MSqrt, MStyle, MSub, MSubSup, MSup, MTable, MText, MUnder, MUnderOver, None };
        // mtable accepts only mtr and mlabeledtr. Each of those accepts only mtd, and mtd accepts
        // presentationContent, so tables nest in exactly these three steps.
        MathMLElement[] tableRows = { MTr, MLabeledTr };
        MathMLElement[] tableCells = { MTd };
        // The same 29 members in the same order as presentationContent. Being a separate array, it
        // lets mmultiscripts be changed without touching the other presentation containers.
        MathMLElement[] multiScriptsContent = { MAction, MAlignGroup, MAlignMark, MEnclose, MError, MFenced, MFrac, MI, MMultiScripts, MN, MO, MOver, MPadded, MPhantom, MPrescripts, MRoot, MRow, MS, MSpace, MSqrt, MStyle, MSub, MSubSup, MSup, MTable, MText, MUnder, MUnderOver, None };
        // Children of math. The group holds content tokens and constants such as ci, cn, csymbol,
        // pi and true, and the containers apply, declare, lambda, reln, set, list, vector, matrix,
        // matrixrow, piecewise, interval and semantics. It also has all 27 presentationElements
        // members. Mprescripts, none, sep and PcData are not in it.
        MathMLElement[] mathContent = { Apply, Ci, Cn, Complexes, CSymbol, Declare, EmptySet, EulerGamma, ExponentialE, False, Fn, ImaginaryI, Infinity, Integers, Interval, Lambda, List, MAction, MAlignGroup, MAlignMark, Matrix, MatrixRow, MEnclose, MError, MFenced, MFrac, MI, MMultiScripts, MN, MO, MOver, MPadded, MPhantom, MRoot, MRow, MS, MSpace, MSqrt, MStyle, MSub, MSubSup, MSup, MTable, MText, MUnder, MUnderOver, NaturalNumbers, NotANumber, Pi, Piecewise, Primes, Rationals, Reals, Reln, Semantics, Set, True, Vector };
        // Mixes content and presentation elements with the table parts mtr, mlabeledtr and mtd,
        // plus mglyph, sep, piece and otherwise. It also includes math and annotation-xml
        // themselves, so annotation-xml may contain another math or annotation-xml.
        MathMLElement[] annotationXmlContent = { MSpace, MPrescripts, None, MAlignMark, MAlignGroup, MGlyph, Sep, Integers, Reals, Rationals, NaturalNumbers, Complexes, Primes, ExponentialE, ImaginaryI, NotANumber, True, False, EmptySet, Pi, EulerGamma, Infinity, Inverse, Domain, Codomain, Image, Ident, Compose, Exp, Abs, Arg, Real, Imaginary, Conjugate, Factorial, Floor, Ceiling, Minus, Quotient, Divide, Power, Rem, Plus, Max, Min, Times, Gcd, Lcm, Root, Exists, ForAll, And, Or, Xor, Not, Implies, Divergence, Grad, Curl, Laplacian, Log, Int, Diff, PartialDiff, Ln, Card, SetDiff, Union, Intersect, CartesianProduct, Sum, Product, Limit, Sin, Cos, Tan, Sec, Csc, Cot, Sinh, Cosh, Tanh, Sech, Csch, Coth, ArcSin, ArcCos, ArcTan, ArcCosh, ArcCot, ArcCoth, ArcCsc, ArcCsch, ArcSec, ArcSech, ArcSinh, ArcTanh, Mean, Sdev, Variance, Median, ModeElement, Moment, Determinant, Transpose, VectorProduct, ScalarProduct, OuterProduct, Selector, Neq, FactorOf, Eq, Equivalent, Approx, Gt, Lt, Geq, Leq, In, NotIn, NotSubset, NotPrSubset, Subset, PrSubset, TendsTo, Ci, CSymbol, Cn, Apply, Reln, Lambda, Condition, Declare, Semantics, Annotation, Interval, Set, List, Vector, Matrix, MatrixRow, Piece, Otherwise, Fn, LowLimit, UpLimit, BVar, Degree, LogBase, MomentAbout, DomainOfApplication, MStyle, MError, MPhantom, MRow, MFrac, MSqrt, MEnclose, MRoot, MSub, MSup, MSubSup, MMultiScripts, MUnder, MOver, MUnderOver, MTable, MTr, MLabeledTr, MTd, MAction, MFenced, MPadded, MI, MN, MO, MText, MS, Math, AnnotationXml, Piecewise };

        //children allowed in each element
        Ci.SetContent(new object[] { textContent, presentationElements });
        // ci and csymbol take character data, mglyph and any presentationElements member. cn takes
        // the same, with sep added between the text group and the presentation group.
        CSymbol.SetContent(new object[] { textContent, presentationElements });
        Cn.SetContent(new object[] { textContent, Sep, presentationElements });
        // From here through domainofapplication, every container shares the single contentElements
        // array except semantics and annotation. A change to that array therefore reaches all of
        // them at once.
        Apply.SetContent(contentElements);
        Reln.SetContent(contentElements);
        Lambda.SetContent(contentElements);
        Condition.SetContent(contentElements);
        Declare.SetContent(contentElements);
        Semantics.SetContent(semanticsContent);
        Annotation.SetContent(pcDataOnly);
        Interval.SetContent(contentElements);
        Set.SetContent(contentElements);
        List.SetContent(contentElements);
        Vector.SetContent(contentElements);
        Matrix.SetContent(contentElements);
        MatrixRow.SetContent(contentElements);
        Piece.SetContent(contentElements);
        Otherwise.SetContent(contentElements);
        Fn.SetContent(contentElements);
        LowLimit.SetContent(contentElements);
        UpLimit.SetContent(contentElements);
        BVar.SetContent(contentElements);
        Degree.SetContent(contentElements);
        LogBase.SetContent(contentElements);
        MomentAbout.SetContent(contentElements);
        DomainOfApplication.SetContent(contentElements);
        // The presentation containers from mstyle to mpadded point at the same presentationContent
        // array. The exceptions are mmultiscripts, which has its own equal copy, and mtable, mtr
        // and mlabeledtr, which use the table groups.
        MStyle.SetContent(presentationContent);
        MError.SetContent(presentationContent);
        MPhantom.SetContent(presentationContent);
        MRow.SetContent(presentationContent);
        MFrac.SetContent(presentationContent);
        MSqrt.SetContent(presentationContent);
        MEnclose.SetContent(presentationContent);
        MRoot.SetContent(presentationContent);
        MSub.SetContent(presentationContent);
        MSup.SetContent(presentationContent);
        MSubSup.SetContent(presentationContent);
        MMultiScripts.SetContent(multiScriptsContent);
        MUnder.SetContent(presentationContent);
        MOver.SetContent(presentationContent);
        MUnderOver.SetContent(presentationContent);
        MTable.SetContent(tableRows);
        MTr.SetContent(tableCells);
        MLabeledTr.SetContent(tableCells);
        MTd.SetContent(presentationContent);
        MAction.SetContent(presentationContent);
        MFenced.SetContent(presentationContent);
        MPadded.SetContent(presentationContent);
        // The token elements mi, mn, mo, mtext and ms accept character data and mglyph through
        // textContent, plus malignmark. They take no nested presentation elements.
        MI.SetContent(new object[] { textContent, MAlignMark });
        MN.SetContent(new object[] { textContent, MAlignMark });
        MO.SetContent(new object[] { textContent, MAlignMark });
        MText.SetContent(new object[] { textContent, MAlignMark });
        MS.SetContent(new object[] { textContent, MAlignMark });
        Math.SetContent(mathContent);
        AnnotationXml.SetContent(annotationXmlContent);
        // piecewise gets an inline SchemaNode[] rather than a named group, so its children are
        // piece and otherwise only. The array type requires MathMLElement values to convert
        // implicitly to SchemaNode.
        Piecewise.SetContent(new SchemaNode[] { Piece, Otherwise });
    }

    /// <summary>
    /// Returns the Math field typed as SchemaNode rather than MathMLElement. It yields null only
    /// while the constructor has not yet reached the Math assignment.
    /// </summary>
    public SchemaNode MathElement
    {
        get { return Math; }
    }
  }
}
