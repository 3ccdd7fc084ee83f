/*
 * Holds the data types for a timed, nested processing log that is saved to and loaded from XML,
 * plus two shapes used for measuring extents. A LogStage owns an ordered list of entries. It
 * writes them out as child elements, and when reading it creates an entry for each known child
 * element name and lets that entry read itself. Each ReadXml returns with the reader on its own
 * closing tag, so the parent's next Read moves on to the next sibling. A BoundingBox starts Empty
 * and grows through Include, which DrawLine and DrawCircle call for the points they touch.
 */
using CompositeFormat = Dalronia.Xml.ParseContext;
using System.Collections.Generic;
using System;
using Dalronia.Publisher.Events;

namespace Dalronia
{
    #region LogItems

    #region LogStage

    /// <summary>
    /// A log stage that has a description, a blend mode, start and end times and an ordered list of
    /// child entries, which may include further stages.
    /// </summary>
    public class LogStage : IXmlPersistable
    {
        #region Data

        private string description;
        private BlendMode mode;
        internal DateTime start;
        internal DateTime end;
        /// <summary>
        /// Set by the constructor from the weight argument.
        /// </summary>
        internal double OwnSeconds;
        /// <summary>
        /// Product of this stage's weight and every ancestor's weight, fixed at construction.
        /// </summary>
        internal readonly double CumulativeSeconds;
        internal double Weight;

        /// <summary>
        /// Entries in the order they were added or read. Child order in the XML follows this list.
        /// </summary>
        private readonly List<IXmlPersistable> items = new List<IXmlPersistable>();

        #endregion

        #region Constructors

        /// <summary>
        /// A root stage keeps its own weight as the cumulative value. A child multiplies its weight
        /// by the parent's cumulative value, so weight 0.2 under a parent at 0.5 gives 0.1.
        /// </summary>
        internal LogStage(LogStage parent, double weight, string description)
        {
            OwnSeconds = weight;

            this.description = description;

            if(parent == null)
            {
                CumulativeSeconds = weight;
                return;
            }

            CumulativeSeconds = weight*parent.CumulativeSeconds;
        }

        /// <summary>
        /// Used when reading from XML. This gives a root stage with weight 0 and an empty
        /// description.
        /// </summary>
        internal LogStage()
            :this(null,0,string.Empty)
        {
        }

        #endregion

        #region Public Properties

        public DateTime Start
        {
            get
            {
                return start;
            }
            set
            {
                start = value;
            }
        }

        public DateTime End
        {
            get
            {
                return end;
            }
            set
            {
                end = value;
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
        }

        public BlendMode Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
            }
        }

        /// <summary>
        /// Computed from the stored times on each call. It is negative if end is earlier than
        /// start.
        /// </summary>
        public TimeSpan Elapsed
        {
            get
            {
                return end-start;
            }
        }

        public List<IXmlPersistable> Items
        {
            get
            {
                return items;
            }
        }

        #endregion

        #region Overrides

        public override string ToString()
        {
            return string.Format("Stage: {0}(time used : {1:f3}sec)", description, Elapsed.TotalSeconds);
        }

        /// <summary>
        /// Writes the stage's attributes and then each item in list order inside one log-stage
        /// element. The mode must be one that ModeToString maps, or the write throws.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("log-stage");
            writer.WriteAttributeString("description", description);
            writer.WriteAttributeString("mode", ModeToString());
            // Times are written with DateTime.ToString and read back with DateTime.TryParse, and
            // both use the current culture.
            writer.WriteAttributeString("start-time", start.ToString());
            writer.WriteAttributeString("end-time", end.ToString());

            foreach (var item in items)
            {
                item.WriteXml(writer);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads attributes and then the child entries until the stage's own end tag. A missing or
        /// unparsable time falls back to the current time. An unknown mode value throws
        /// NotImplementedException.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            description = reader.GetAttribute("description");
            mode = ParseMode(reader.GetAttribute("mode"));
            
            if(!DateTime.TryParse(reader.GetAttribute("start-time"), out start))
            {
                start = DateTime.Now;
            }

            if (!DateTime.TryParse(reader.GetAttribute("end-time"), out end))
            {
                end = DateTime.Now;
            }


            // A self-closing stage has no children and no end tag to wait for, so the reader is
            // left on the element itself.
            if (reader.IsEmptyElement)
            {
                return;
            }

            while (reader.Read())
            {
                IXmlPersistable item;

                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        // The element name picks the entry type. Each new entry reads its own
                        // content and is appended, so the list order matches the document. Any
                        // other name throws SerializationException.
                        switch (reader.Name)
                        {
                            case "log-stage":
                                item = new LogStage();
                                break;
                            case "log-message":
                                item = new MessageEntry();
                                break;
                            case "log-warning":
                                item = new LogWarning();
                                break;
                            case "log-error":
                                item = new ExceptionEntry();
                                break;
                            default:
                                throw new System.Runtime.Serialization.SerializationException(
                                    "Corrupted file.");
                        }
                        item.ReadXml(reader);
                        items.Add(item);

                        break;
                    // This is the stage's own closing tag, because each child consumes its content
                    // up to its own end tag before the loop reads again.
                    case System.Xml.XmlNodeType.EndElement:
                        return;
                    case System.Xml.XmlNodeType.Comment:
                    case System.Xml.XmlNodeType.Whitespace:
                    case System.Xml.XmlNodeType.SignificantWhitespace:
                        break;
                    // Text, CDATA or processing instructions directly inside a stage are rejected.
                    default:
                        throw new System.Runtime.Serialization.SerializationException(
                            "Corrupted file.");
                }
            }
        }

        /// <summary>
        /// Maps Multiply to "invisible", Normal to "normal" and Transparent to "transparent". Any
        /// other value throws.
        /// </summary>
        private string ModeToString()
        {
            switch (mode)
            {
                case BlendMode.Multiply:
                    return "invisible";
                case BlendMode.Normal:
                    return "normal";
                case BlendMode.Transparent:
                    return "transparent";
                default:
                    throw new System.NotImplementedException("LogStage.");
            }
        }

        /// <summary>
        /// The inverse of ModeToString. A null or empty attribute gives Normal, and an unrecognised
        /// string throws instead of defaulting.
        /// </summary>
        private BlendMode ParseMode(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return BlendMode.Normal;
            }

            switch (value)
            {
                case "invisible":
                    return BlendMode.Multiply;
                case "normal":
                    return BlendMode.Normal;
                case "transparent":
                    return BlendMode.Transparent;
                default:
                    throw new System.NotImplementedException("LogStage.");
            }
        }



        #endregion
    }

    #endregion

    
    

    /// <summary>
    /// A warning entry made of a level, a message, an optional source and a repeat count. Equality
    /// ignores the count, so it can be used to spot duplicate warnings.
    /// </summary>
    internal class LogWarning : IXmlPersistable, IEquatable<LogWarning>
    {
        #region Data

        /// <summary>
        /// Written to XML and read back. A missing or unparsable value is read as 1.
        /// </summary>
        internal int Count;
        private string message;
        private string source;
        private LogLevel type;

        #endregion

        #region Constructors
        
        internal LogWarning(LogLevel type, string message, string source)
        {
            this.message = message;
            this.type = type;
            this.source = source;
        }

        /// <summary>
        /// Used when reading from XML. Message and source start empty and keep that value if their
        /// elements are absent.
        /// </summary>
        internal LogWarning()
            : this(LogLevel.Element2,string.Empty, string.Empty)
        {
        }

        #endregion

        #region Public Properties

        public string Message
        {
            get
            {
                return message;
            }
        }

        public string Source
        {
            get
            {
                return source;
            }
        }

        public LogLevel Type
        {
            get
            {
                return type;
            }
        }
        
        #endregion

        #region {== IEquatable<LogWarning> ==}

        /// <summary>
        /// Two warnings are equal when type, message and source all match. Count plays no part.
        /// </summary>
        public bool Equals(LogWarning other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;

            return (type == other.type) &&
                   (String.Equals(message, other.message)) &&
                   (String.Equals(source, other.source));
        }

        #endregion

        #region {== Overrides ==}

        public override bool Equals(object obj)
        {
            return Equals(obj as LogWarning);
        }

        /// <summary>
        /// Combines the same three fields that Equals compares, so equal warnings hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return type.GetHashCode() ^ Utils.GetHashCode(message) ^
                   Utils.GetHashCode(source);
        }

        /// <summary>
        /// Only a null source drops the " in ..." suffix.
        /// </summary>
        public override string ToString()
        {
            if (source == null)
            {
                return string.Format("Warning: {0}", message);
            }

            return string.Format("Warning: {0} in {1}", message, source);
        }

        /// <summary>
        /// The message element is always written, even when the message is empty. The type must be
        /// one TypeToString knows, or this throws.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("log-warning");
            writer.WriteAttributeString("warning-type", TypeToString());
            writer.WriteAttributeString("count", Count.ToString());
            
            writer.WriteStartElement("message");
            writer.WriteString(message);
            writer.WriteEndElement();
            
            // An empty source is left out entirely.
            if (!string.IsNullOrEmpty(source))
            {
                writer.WriteStartElement("source");
                writer.WriteString(source);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the type and count attributes, then the message and source child elements in any
        /// order. A repeated child overwrites the earlier value.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            type = ParseType(reader.GetAttribute("warning-type"));
            
            if(!int.TryParse(reader.GetAttribute("count"), out Count))
            {
                Count = 1;
            }
            
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        // ReadText leaves the reader on the child's end tag, so the next loop Read
                        // moves past it without taking it for this warning's own end.
                        if (reader.Name == "message")
                        {
                            message = ReadText(reader);
                        }
                        else if (reader.Name == "source")
                        {
                            source = ReadText(reader);
                        }
                        else
                        {
                            throw new System.Runtime.Serialization.SerializationException(
                                "Corrupted file.");
                        }
                        break;
                    case System.Xml.XmlNodeType.EndElement:
                        // The reader stays on the closing tag; the stage's next Read moves past it.
                        return;
                    case System.Xml.XmlNodeType.Comment:
                    case System.Xml.XmlNodeType.Whitespace:
                    case System.Xml.XmlNodeType.SignificantWhitespace:
                        break;
                    default:
                        throw new System.Runtime.Serialization.SerializationException(
                            "Corrupted file.");
                }
            }
        }

        /// <summary>
        /// Reads the text of the current element and leaves the reader on its last node, so the
        /// caller's next Read moves to the following sibling. Only the last text node is kept, and
        /// an empty element reads as empty text. An element holding anything other than text,
        /// comments or whitespace throws.
        /// </summary>
        private string ReadText(System.Xml.XmlReader reader)
        {
            var text = string.Empty;
            if (reader.IsEmptyElement)
            {
                return text;
            }

            while(reader.Read())
            {
                switch(reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Text:
                        text = reader.Value;
                        break;
                    case System.Xml.XmlNodeType.EndElement:
                        return text;
                    case System.Xml.XmlNodeType.Comment:
                    case System.Xml.XmlNodeType.Whitespace:
                    case System.Xml.XmlNodeType.SignificantWhitespace:
                        break;
                    default:
                        throw new System.Runtime.Serialization.SerializationException(
                                "Corrupted file.");
                }
            }

            // Input ran out before the element's end tag.
            throw new System.Runtime.Serialization.SerializationException(
                                "Corrupted file.");
        }

        /// <summary>
        /// Maps the four known levels to their attribute strings. Element2 is written as "unknown".
        /// Any other level throws.
        /// </summary>
        private string TypeToString()
        {
            switch (type)
            {
                case LogLevel.Element2:
                    return "unknown";
                case LogLevel.CssAttribute:
                    return "css-attribute";
                case LogLevel.FoAttribute:
                    return "fo-attribute";
                case LogLevel.ImageNotFound:
                    return "image not found";
                default:
                    throw new System.NotImplementedException("LogWarning");
            }
        }

        /// <summary>
        /// A null or empty value and the string "unknown" both give Element2. Any unrecognised
        /// string throws.
        /// </summary>
        private LogLevel ParseType(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return LogLevel.Element2;
            }

            switch (value)
            {
                case "unknown":
                    return LogLevel.Element2;
                case "css-attribute":
                    return LogLevel.CssAttribute;
                case "fo-attribute":
                    return LogLevel.FoAttribute;
                case "image not found":
                    return LogLevel.ImageNotFound;
            }

            throw new System.NotImplementedException("LogWarning");
        }

        #endregion
    }
    

    #endregion

    #region Quadrilateral
    /// <summary>
    /// An immutable shape given by four coordinate pairs. The properties expose them as inner and
    /// outer edges in field order.
    /// </summary>
    internal class Quadrilateral : IBoxGeometry
    {
        #region Data

        private readonly double x1;
        private readonly double y1;
        private readonly double x2;
        private readonly double y2;
        private readonly double x3;
        private readonly double y3;
        private readonly double x4;
        private readonly double y4;

        #endregion

        #region Constructors

        public Quadrilateral(double x1, double y1, double x2,
            double y2, double x3, double y3,
            double x4, double y4)
        {
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = x2;
            this.y2 = y2;
            this.x3 = x3;
            this.y3 = y3;
            this.x4 = x4;
            this.y4 = y4;
        }
        #endregion

        #region Public Properties

        public double InnerLeft
        {
            get
            {
                return x1;
            }
        }

        public double InnerTop
        {
            get
            {
                return y1;
            }
        }

        public double InnerRight
        {
            get
            {
                return x2;
            }
        }

        public double InnerBottom
        {
            get
            {
                return y2;
            }
        }

        public double OuterLeft
        {
            get
            {
                return x3;
            }
        }

        public double OuterTop
        {
            get
            {
                return y3;
            }
        }

        public double OuterRight
        {
            get
            {
                return x4;
            }
        }

        public double OuterBottom
        {
            get
            {
                return y4;
            }
        }

        /// <summary>
        /// Built fresh on each call from the minimum and maximum over all four points. For example,
        /// x values 1, 5, 3 and 2 give a left of 1 and a right of 5.
        /// </summary>
        public BoundingBox BBox
        {
            get
            {
                return new BoundingBox(Math.Min(Math.Min(x1, x2), Math.Min(x3, x4)),
                                 Math.Min(Math.Min(y1, y2), Math.Min(y3, y4)),
                                 Math.Max(Math.Max(x1, x2), Math.Max(x3, x4)),
                                 Math.Max(Math.Max(y1, y2), Math.Max(y3, y4)));
            }
        }

        #endregion

        #region {== IBoxGeometry ==}

        /// <summary>
        /// The identity transform returns this same instance. Otherwise every coordinate is scaled
        /// and then offset, so x1 = 2 with scaleX 3 and offsetX 1 becomes 7.
        /// </summary>
        public IBoxGeometry WithBounds(double scaleX, double scaleY, double offsetX, double offsetY)
        {
            if (scaleX == 1 && scaleY == 1 && offsetX == 0 && offsetY == 0)
            {
                return this;
            }

            return new Quadrilateral(x1*scaleX + offsetX,
                              y1*scaleY + offsetY,
                              x2*scaleX + offsetX,
                              y2*scaleY + offsetY,
                              x3*scaleX + offsetX,
                              y3*scaleY + offsetY,
                              x4*scaleX + offsetX,
                              y4*scaleY + offsetY);
        }

        #endregion

        #region {== Equality ==}

        /// <summary>
        /// Exact per-field comparison. double.Equals treats NaN as equal to NaN, unlike ==.
        /// </summary>
        public bool Equals(Quadrilateral other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;

            return x1.Equals(other.x1) &&
                   y1.Equals(other.y1) &&
                   x2.Equals(other.x2) &&
                   y2.Equals(other.y2) &&
                   x3.Equals(other.x3) &&
                   y3.Equals(other.y3) &&
                   x4.Equals(other.x4) &&
                   y4.Equals(other.y4);
        }
        #endregion

        #region {== Overrides ==}

        public override bool Equals(object obj)
        {
            return Equals(obj as Quadrilateral);
        }

        /// <summary>
        /// Uses the same eight fields as Equals, so equal shapes hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return x1.GetHashCode() ^ y1.GetHashCode() ^ x2.GetHashCode() ^
                   y2.GetHashCode() ^ x3.GetHashCode() ^ y3.GetHashCode() ^
                   x4.GetHashCode() ^ y4.GetHashCode();
        }

        /// <summary>
        /// Lists the four coordinate pairs in field order.
        /// </summary>
        public override string ToString()
        {
            var builder = new TextBuilder();

            builder.Append("({0};{1}), ({2};{3}), ({4};{5}), ({6};{7})",
                                                     x1, y1,
                                                     x2, y2,
                                                     x3, y3, 
                                                     x4, y4);

            return builder.ToString();
        }

        #endregion
    }
    #endregion

    #region BBox

    /// <summary>
    /// A mutable axis-aligned box that grows as points are included. It serves as a geometry value
    /// and also as a line renderer that measures drawn lines and circles instead of painting them.
    /// </summary>
    public class BoundingBox : IBoxGeometry, ILineRenderer
    {
        #region Data

        /// <summary>
        /// Not readonly, because Include updates these in place.
        /// </summary>
        private double x1;
        private double y1;
        private double x2;
        private double y2;
        #endregion

        #region Constructor

        public BoundingBox(double x1, double y1, double x2, double y2)
        {
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = x2;
            this.y2 = y2;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Reads four numbers from the start of the context: x, y, width and height. SkipSeparators
        /// must return true before each number and false after the last, or the parse fails. For
        /// example, 10, 20, 30, 40 gives corners (10,20) and (40,60).
        /// </summary>
        public static bool TryParse(CompositeFormat context, out BoundingBox result)
        {
            result = null;
            if (context == null)
            {
                return false;
            }

            int position = 0;

            double x;

            double y;

            double width;

            double height;

            if (context.SkipSeparators(ref position) &&
                context.TryReadDouble(ref position, out x) &&
                context.SkipSeparators(ref position) &&
                context.TryReadDouble(ref position, out y) &&
                context.SkipSeparators(ref position) &&
                context.TryReadDouble(ref position, out width) &&
                context.SkipSeparators(ref position) &&
                context.TryReadDouble(ref position, out height) &&
                !context.SkipSeparators(ref position))
            {
                result = new BoundingBox(x, y, x + width, y + height);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses inverted infinite corners so that the first Include sets both corners to that
        /// point. Including (3,4) gives x1 = min(3, +inf) = 3 and x2 = max(3, -inf) = 3.
        /// </summary>
        public static BoundingBox Empty()
        {
            return new BoundingBox(Double.PositiveInfinity,
                             Double.PositiveInfinity,
                             Double.NegativeInfinity,
                             Double.NegativeInfinity);
        }

        /// <summary>
        /// Math.Min and Math.Max return NaN when either argument is NaN, so including points never
        /// changes this box.
        /// </summary>
        public static BoundingBox Undefined()
        {
            return new BoundingBox(Double.NaN, Double.NaN, Double.NaN, Double.NaN);
        }

        /// <summary>
        /// True while any side still holds its Empty starting value, meaning no point has reached
        /// that side yet.
        /// </summary>
        public static bool HasInfinity(BoundingBox box)
        {
            return Double.IsPositiveInfinity(box.x1) ||
                   Double.IsPositiveInfinity(box.y1) ||
                   Double.IsNegativeInfinity(box.x2) ||
                   Double.IsNegativeInfinity(box.y2);
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Mutates this instance. Every holder of the reference sees the growth.
        /// </summary>
        public void Include(Vector point)
        {
            x1 = Math.Min(point.X, x1);
            y1 = Math.Min(point.Y, y1);

            x2 = Math.Max(point.X, x2);
            y2 = Math.Max(point.Y, y2);
        }

        /// <summary>
        /// Uses min and max, so Left, Right, Bottom and Top hold even when the corners are stored
        /// in reverse order. Bottom is the smaller y and Top the larger.
        /// </summary>
        public double Left
        {
            get
            {
                return Math.Min(x1, x2);
            }
        }


        public double Right
        {
            get
            {
                return Math.Max(x1, x2);
            }
        }

        
        public double Bottom
        {
            get
            {
                return Math.Min(y1, y2);
            }
        }

        public double Top
        {
            get
            {
                return Math.Max(y1, y2);
            }
        }

        public double Width
        {
            get
            {
                return Math.Abs(x1 - x2);
            }
        }

        public double Height
        {
            get
            {
                return Math.Abs(y1 - y2);
            }
        }

        #endregion

        #region {== IBoxGeometry ==}

        /// <summary>
        /// These explicit members are reached only through an IBoxGeometry reference. They return
        /// raw fields, not the normalised Left, Top, Right and Bottom values.
        /// </summary>
        double IBoxGeometry.InnerLeft
        {
            get
            {
                return x1;
            }
        }

        double IBoxGeometry.InnerTop
        {
            get
            {
                return y1;
            }
        }

        double IBoxGeometry.InnerRight
        {
            get
            {
                return x2;
            }
        }

        double IBoxGeometry.InnerBottom
        {
            get
            {
                return y1;
            }
        }

        double IBoxGeometry.OuterLeft
        {
            get
            {
                return x2;
            }
        }

        double IBoxGeometry.OuterTop
        {
            get
            {
                return y2;
            }
        }

        double IBoxGeometry.OuterRight
        {
            get
            {
                return x1;
            }
        }

        double IBoxGeometry.OuterBottom
        {
            get
            {
                return y2;
            }
        }

        /// <summary>
        /// Returns this box itself, not a copy.
        /// </summary>
        BoundingBox IBoxGeometry.BBox
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Routes the interface call to the public overload, which returns the concrete type.
        /// </summary>
        IBoxGeometry IBoxGeometry.WithBounds(double scaleX, double scaleY, double offsetX, double offsetY)
        {
            return WithBounds(scaleX, scaleY, offsetX, offsetY);
        }

        /// <summary>
        /// The identity transform returns this same mutable instance, so a later Include on the
        /// result also changes the original. Otherwise both corners are scaled and then offset.
        /// </summary>
        public BoundingBox WithBounds(double scaleX, double scaleY, double offsetX, double offsetY)
        {
            if (scaleX == 1 && scaleY == 1 && offsetX == 0 && offsetY == 0)
            {
                return this;
            }

            return new BoundingBox(x1*scaleX + offsetX,
                              y1*scaleY + offsetY,
                              x2*scaleX + offsetX,
                              y2*scaleY + offsetY);
        }
        #endregion

        #region {== Equality ==}

        /// <summary>
        /// Exact per-corner comparison on the raw stored fields, so boxes with the same area but
        /// swapped corners are not equal.
        /// </summary>
        public bool Equals(BoundingBox box)
        {
            if (ReferenceEquals(box, null)) return false;
            if (ReferenceEquals(box, this)) return true;

            return (x1.Equals(box.x1)) &&
                   (y1.Equals(box.y1)) &&
                   (x2.Equals(box.x2)) &&
                   (y2.Equals(box.y2));
        }
        #endregion

        #region {== Overrides ==}

        public override bool Equals(object obj)
        {
            return Equals(obj as BoundingBox);
        }

        /// <summary>
        /// Uses the same four fields as Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return x1.GetHashCode() ^ y1.GetHashCode() ^
                   x2.GetHashCode() ^ y2.GetHashCode();
        }


        /// <summary>
        /// Writes the normalised left, bottom, width and height, in the same order that TryParse
        /// reads x, y, width and height.
        /// </summary>
        public override string ToString()
        {
            return StringFormat2.Format("{0} {1} {2} {3}", Left,
                                                Bottom,
                                                Width, Height);
        }

        #endregion

        #region {== Local Extensions ==}
        public void DrawLine(Vector from, Vector to, double width)
        {
            // A NaN end point, or one equal to from, means a single point rather than a segment:
            // the box grows by a square of side width centred on from, so width 2 at (5,5) covers
            // (4,4) to (6,6).
            if (to.HasNaN() || (to.X == from.X && to.Y == from.Y))
            {
                Include(new Vector(from.X + width/2, from.Y + width/2));
                Include(new Vector(from.X - width/2, from.Y - width/2));
                return;
            }

            // The length is non-zero here, because equal end points were handled above.
            double length = Math.Sqrt((to.Y - from.Y) * (to.Y - from.Y) +
                 (to.X - from.X) * (to.X - from.X));

            // The sine and cosine of the segment's angle. The offset (sin, -cos) times width/2 is
            // perpendicular to the segment, so the four included points are the corners of the
            // stroked rectangle. From (0,0) to (4,0) with width 2 this gives (0,-1), (0,1), (4,-1)
            // and (4,1).
            double sin = (to.Y - from.Y) / length;
            double cos = (to.X - from.X) / length;

            Include(new Vector(from.X + width / 2 * sin, from.Y - width/2*cos));
            Include(new Vector(from.X - width / 2 * sin, from.Y + width/2*cos));

            Include(new Vector(to.X + width / 2 * sin, to.Y - width/2*cos));
            Include(new Vector(to.X - width / 2 * sin, to.Y + width/2*cos));
        }
        /// <summary>
        /// Grows the box to hold the circle of the given radius about center + offset.
        /// </summary>
        public void DrawCircle(PointD center, PointD offset, double radius)
        {
            // Includes the two opposite corners of the square around the circle. Center (1,1),
            // offset (2,0) and radius 1 give (2,0) and (4,2).
            Include(new Vector(center.X + offset.X - radius, center.Y + offset.Y - radius));
            Include(new Vector(center.X + offset.X + radius, center.Y + offset.Y + radius));
        }
        #endregion
    }

    #endregion

}
