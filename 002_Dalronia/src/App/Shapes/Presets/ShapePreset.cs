/*
 * Keeps a static registry from numeric preset id to a ShapePreset subclass and builds presets from
 * it. The static constructor scans the executing assembly for types in this namespace that carry a
 * ShapeTypeAttribute. Create later looks an id up and runs that type's parameterless constructor.
 * Each subclass fills the inherited public fields (Path, Join, Filled, Vertices, TextRectangle) in
 * its constructor, and PresetId reads the same attribute back from the runtime type. Convert casts
 * its target to IRecordVisitor<ShapePreset> and passes the instance to it.
 */
namespace App.Shapes.Presets
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Reflection;
    using Serialization.Writers;
    using StructBase = Serialization.Writers.RecordBase;
    using Office.Binary.Parts;

    /// <summary>
    /// Base for preset shapes. Each subclass carries a ShapeTypeAttribute whose Id is the key under
    /// which it is registered and later built by Create.
    /// </summary>
    internal class ShapePreset : StructBase
    {
        /// <summary>
        /// Path and the other string fields stay null unless a subclass constructor sets them; they
        /// are stored as given and not parsed here.
        /// </summary>
        public String Path;
        public List<string> Guides;
        /// <summary>
        /// Reads the Id from the ShapeTypeAttribute on the runtime type, returning 0 when the type has
        /// none. Inherited attributes are not searched, so each subclass needs its own attribute.
        /// </summary>
        public uint PresetId {
            get
            {
                uint id = 0;
                object[] attributes = GetType().GetCustomAttributes(typeof(ShapeTypeAttribute), false);
                ShapeTypeAttribute attribute = null;
                if (attributes.Length > 0) 
                {
                    attribute = attributes[0] as ShapeTypeAttribute;
                }
                if (attribute != null)
                {
                    id = attribute.Id;
                }
                return id;

            }
        }
        public string Connections;

        public string Vertices;

        public List<Handle> Handles;
        // Nested Types
        public class Handle
        {
            // Fields
            public string Position;

            public string Range;

            public string MinValue;

            public string MaxValue;

            public string XRange;

            public string YRange;

            // Methods
            public Handle()
            {
            }

            [Obsolete("Use default constuctor")]
            public Handle(string position, string range)
            {
                Position = position;
                Range = range;

            }

        }
        public string TextRectangle;

        public bool Filled;

        public LineJoin Join;

        public bool Visible = true;

        public bool Clipped = true;

        /// <summary>
        /// Adjustments starts as an empty list, and Visible and Clipped start true, so a subclass
        /// only needs to set what differs.
        /// </summary>
        public List<int> Adjustments = new List<int>(0);

        public string Label;

        public string ViewBox;

        // Nested Types
        public enum LineJoin
        {
            // Fields
            Miter = 0,

            Round = 1,

            Bevel = 2,

        }
        /// <summary>
        /// Maps each named LineJoin to its lowercase name; any other value falls to the default
        /// branch and returns its number, so (LineJoin)7 gives "7".
        /// </summary>
        public static string GetJoinName(LineJoin join)
        {
            switch (join)
            {
                case LineJoin.Miter:
                    return "miter";
                case LineJoin.Round:
                    return "round";
                case LineJoin.Bevel:
                    return "bevel";
                default:
                    return ((int)join).ToString();
            }
        }
        /// <summary>
        /// Filled only through RegisterPresets; keys are attribute ids, and values are the types to
        /// construct.
        /// </summary>
        private static Dictionary<uint, Type> presetTypes;

        /// <summary>
        /// Runs once before the first use of any static member, so Create always sees the presets
        /// of this assembly whose namespace equals ShapePreset's own. ShapePreset itself has no
        /// attribute and is not registered.
        /// </summary>
        static ShapePreset()
        {
            presetTypes = new Dictionary<uint, Type>();
            RegisterPresets(Assembly.GetExecutingAssembly(), typeof(ShapePreset).Namespace);
        }

        public ShapePreset()
        {
        }

        // Methods
        public void Convert<T>(T target)
        {
            ((IRecordVisitor<ShapePreset>)(object)target).Process(this);
        }

        /// <summary>
        /// Returns null for an id that is not registered rather than throwing. A registered type
        /// needs a public constructor with no parameters, because GetConstructor with an empty type
        /// array finds only public instance constructors.
        /// </summary>
        public static ShapePreset Create(uint id)
        {
            ShapePreset @object;
            Type ctype;
            if (presetTypes.TryGetValue(id, out ctype))
            {
                ConstructorInfo constructor = ctype.GetConstructor(new Type[0]);
                if (constructor == null)
                {
                    throw new Exception(string.Format("Internal error: Could not find a matching constructor for class {0}", ctype));
                }
                try
                {
                    @object = (ShapePreset)constructor.Invoke(new object[0]);
                }
                catch (TargetInvocationException ex)
                {
                    // An exception thrown inside the preset's constructor is written to the trace,
                    // and its inner exception is rethrown, so callers see the constructor's own
                    // exception rather than TargetInvocationException.
                    System.Diagnostics.Trace.WriteLine(ex.InnerException.ToString());
                    throw ex.InnerException;
                }
            }
            else
            {
                @object = null;
            }
            return @object;
        }


        /// <summary>
        /// With a null namespace every type of the assembly is considered. Dictionary.Add throws
        /// ArgumentException on an id already present, so registration fails when two types share
        /// an id or when a namespace the static constructor already loaded is registered again.
        /// </summary>
        public static void RegisterPresets(Assembly assembly, string namespaceName)
        {
            foreach (Type type in assembly.GetTypes())
            {
                if ((namespaceName == null) || (type.Namespace == namespaceName))
                {
                    object[] attributes = type.GetCustomAttributes(typeof(ShapeTypeAttribute), false);
                    ShapeTypeAttribute attribute = null;
                    if (attributes.Length > 0)
                    {
                        attribute = attributes[0] as ShapeTypeAttribute;
                    }
                    if (attribute != null)
                    {
                        presetTypes.Add(attribute.Id, type);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Registered under id 1 as a filled preset with miter joins and only a Path.
    /// </summary>
    [ShapeTypeAttribute(1)]
    internal class RectangleShape2 : ShapePreset
    {
        public RectangleShape2()
        {
            Filled = true;
            Join = LineJoin.Miter;
            Path = "m,l,21600r21600,l21600,xe";
        }
    }

    /// <summary>
    /// Registered under id 123 as an unfilled preset with Vertices and TextRectangle given as
    /// comma- and semicolon-separated number lists.
    /// </summary>
    [ShapeTypeAttribute(123)]
    internal class EightPointShape : ShapePreset
    {
        public EightPointShape()
        {
            Filled = false;
            Join = LineJoin.Miter;
            Path = "m10800,qx,10800,10800,21600,21600,10800,10800,xem3163,3163nfl18437,18437em3163,18437nfl18437,3163e";
            Vertices = "10800,0;3163,3163;0,10800;3163,18437;10800,21600;18437,18437;21600,10800;18437,3163";
            TextRectangle = "3163,3163,18437,18437";
        }
    }

    /// <summary>
    /// Registered under id 135; unlike the other presets, its Vertices holds the word "Rectangle"
    /// instead of a number list.
    /// </summary>
    [ShapeTypeAttribute(135)]
    internal class RoundedEndShape : ShapePreset
    {
        public RoundedEndShape()
        {
            Filled = true;
            Join = LineJoin.Miter;
            Path = "m10800,qx21600,10800,10800,21600l,21600,,xe";
            Vertices = "Rectangle";
            TextRectangle = "0,3163,18437,18437";
        }
    }
}
