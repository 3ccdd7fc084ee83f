/*
 * Holds the HTML input options for a page setup: the CSS media type, three default border widths,
 * and which heading levels feed bookmarks. Each public property is a thin wrapper that reads or
 * writes its value through a static descriptor, passing this instance. The descriptors are
 * therefore shared by all instances, while the values stay per instance. The properties array
 * gives the base class the media, border and bookmarks descriptors. The six heading switches are
 * reached only as children of the bookmarks descriptor, whose formatter sums them up as one
 * string.
 */
using System;
using Dalronia.Configuration;

namespace Dalronia.Publisher.Configuration
{
    using Xml = Dalronia.Xml;
    public class HtmlInputSettings : ConfigurableBase
    {
        /// <summary>
        /// Set once by either constructor. The copy constructor takes it from its argument, not
        /// from source, so a copy can be bound to a different page.
        /// </summary>
        private readonly PageSettings page;

        public string Media
        {
            get { return mediaOption.GetValue(this); }
            set { mediaOption.SetValue(this, value); }
        }

        public double BorderThick
        {
            // Lengths pass through the descriptor's GetLength/SetLength rather than being stored
            // as raw doubles. The declared defaults are 10, 5 and 1 of Scale kind, each with a
            // declared range of 0 to 100.
            get { return borderThickProperty.GetLength(this); }
            set { borderThickProperty.SetLength(this, value); }
        }

        public double BorderMedium
        {
            get { return borderMediumProperty.GetLength(this); }
            set { borderMediumProperty.SetLength(this, value); }
        }

        public double BorderThin
        {
            get { return borderThinProperty.GetLength(this); }
            set { borderThinProperty.SetLength(this, value); }
        }

        public bool IncludeH1
        {
            // Every heading switch defaults to true, so a fresh instance includes all six levels.
            // FormatBookmarks reads these getters to build its summary.
            get { return includeH1Option.GetValue(this); }
            set { includeH1Option.SetValue(this, value); }
        }

        public bool IncludeH2
        {
            get { return includeH2Option.GetValue(this); }
            set { includeH2Option.SetValue(this, value); }
        }

        public bool IncludeH3
        {
            get { return includeH3Option.GetValue(this); }
            set { includeH3Option.SetValue(this, value); }
        }

        public bool IncludeH4
        {
            get { return includeH4Option.GetValue(this); }
            set { includeH4Option.SetValue(this, value); }
        }

        public bool IncludeH5
        {
            get { return includeH5Option.GetValue(this); }
            set { includeH5Option.SetValue(this, value); }
        }

        public bool IncludeH6
        {
            get { return includeH6Option.GetValue(this); }
            set { includeH6Option.SetValue(this, value); }
        }

        /// <summary>
        /// The default is "print", and the editor offers only the three listed choices.
        /// HtmlProcessor passes this value to ParseContext.Create to pick the style scope.
        /// </summary>
        private static readonly ChoiceOption mediaOption = new ChoiceOption("media", 0, "print")
        {
            DisplayName = "Css Media Type",
            Description = "Not Implemented Yet",
            Category = "CSS",
            Choices = new[] { "all", "print", "screen" },
            IsEditable = true
        };

        private static readonly ConfigurableBase.LengthProperty borderThickProperty = new LengthProperty("border-thick", 1, new Xml.Attributes.NumberAttribute(10d, Xml.Attributes.AttributeKind.Scale))
        {
            DisplayName = "Border (Thick)",
            Description = "Thick border width.",
            Category = "Default Values",
            Minimum = 0d,
            Maximum = 100d
        };

        private static readonly ConfigurableBase.LengthProperty borderMediumProperty = new LengthProperty("border-medium", 2, new Xml.Attributes.NumberAttribute(5d, Xml.Attributes.AttributeKind.Scale))
        {
            DisplayName = "Border (Medium)",
            Description = "Medium border width.",
            Category = "Default Values",
            Minimum = 0d,
            Maximum = 100d
        };

        private static readonly ConfigurableBase.LengthProperty borderThinProperty = new LengthProperty("border-thin", 3, new Xml.Attributes.NumberAttribute(1d, Xml.Attributes.AttributeKind.Scale))
        {
            DisplayName = "Border (Thin)",
            Description = "Thin border width.",
            Category = "Default Values",
            Minimum = 0d,
            Maximum = 100d
        };

        /// <summary>
        /// The heading descriptors are absent from the properties array. They reach the base class
        /// only through bookmarksOption.Options below.
        /// </summary>
        private static readonly ConfigurableBase.BooleanOption includeH1Option = new BooleanOption("<h1>", 5, true)
        {
            DisplayName = "Include <h1> in bookmarks",
            Description = "Indicates wether <h1> are included in bookmarks or not.",
            Category = "Bookmarks"
        };

        private static readonly ConfigurableBase.BooleanOption includeH2Option = new BooleanOption("<h2>", 6, true)
        {
            DisplayName = "Include <h2> in bookmarks",
            Description = "Indicates wether <h2> are included in bookmarks or not.",
            Category = "Bookmarks"
        };

        private static readonly ConfigurableBase.BooleanOption includeH3Option = new BooleanOption("<h3>", 7, true)
        {
            DisplayName = "Include <h3> in bookmarks",
            Description = "Indicates wether <h3> are included in bookmarks or not.",
            Category = "Bookmarks"
        };

        private static readonly ConfigurableBase.BooleanOption includeH4Option = new BooleanOption("<h4>", 8, true)
        {
            DisplayName = "Include <h4> in bookmarks",
            Description = "Indicates wether <h4> are included in bookmarks or not.",
            Category = "Bookmarks"
        };

        private static readonly ConfigurableBase.BooleanOption includeH5Option = new BooleanOption("<h5>", 9, true)
        {
            DisplayName = "Include <h5> in bookmarks",
            Description = "Indicates wether <h5> are included in bookmarks or not.",
            Category = "Bookmarks"
        };

        private static readonly ConfigurableBase.BooleanOption includeH6Option = new BooleanOption("<h6>", 10, true)
        {
            DisplayName = "Include <h6> in bookmarks",
            Description = "Indicates wether <h6> are included in bookmarks or not.",
            Category = "Bookmarks"
        };

        /// <summary>
        /// A composite entry: Options lists the six heading switches, and Formatter turns their
        /// current values into the text shown for this entry.
        /// </summary>
        private static readonly ConfigurableBase.BookmarkOption bookmarksOption = new BookmarkOption("bookmarks", 4, "all")
        {
            DisplayName = "Bookmarks",
            Category = "Bookmarks",
            Description = "Default crops of page.",
            Formatter = new ConfigurableBase.ValueFormatter<string>(FormatBookmarks),
            Options = new BooleanOption[]
            {
                includeH1Option,
                includeH2Option,
                includeH3Option,
                includeH4Option,
                includeH5Option,
                includeH6Option
            }
        };

        /// <summary>
        /// Properties and PropertyList both return this one static array, so a descriptor added
        /// here is exposed through both.
        /// </summary>
        private static readonly ConfigurableBase.ConfigurableProperty[] properties = new ConfigurableBase.ConfigurableProperty[]
																								{
																									mediaOption,
																									borderThickProperty,
																									borderMediumProperty,
																									borderThinProperty,
																									bookmarksOption
																								};

        /// <summary>
        /// Builds a comma-separated list of the enabled heading tags. For example, with only H1 and
        /// H3 on, the builder holds "&lt;h1&gt;, &lt;h3&gt;, " (12 characters), and the last two
        /// are dropped to give "&lt;h1&gt;, &lt;h3&gt;".
        /// </summary>
        private static string FormatBookmarks(ConfigurableBase owner)
        {
            // The cast assumes this formatter is attached only to HtmlInputSettings owners. Any
            // other owner throws InvalidCastException.
            HtmlInputSettings settings = (HtmlInputSettings)owner;

            TextBuilder text = new TextBuilder();

            if (settings.IncludeH1) text.Append("<h1>, ");
            if (settings.IncludeH2) text.Append("<h2>, ");
            if (settings.IncludeH3) text.Append("<h3>, ");
            if (settings.IncludeH4) text.Append("<h4>, ");
            if (settings.IncludeH5) text.Append("<h5>, ");
            if (settings.IncludeH6) text.Append("<h6>, ");

            // With every switch off nothing was appended and "all" is returned. This also keeps
            // Length - 2 from going negative in the trim below.
            if (text.Length == 0) return "all";

            return text.ToString(0, text.Length - 2);
        }

        public HtmlInputSettings(PageSettings page)
            : base("html-input")
        {
            this.page = page;
        }

        /// <summary>
        /// Copy constructor: the base receives source to take values from, while page comes from
        /// the argument.
        /// </summary>
        public HtmlInputSettings(PageSettings page, HtmlInputSettings source)
            : base("html-input", source)
        {
            this.page = page;
        }

        public PageSettings Page
        {
            get { return page; }
        }

        protected override ConfigurableBase.ConfigurableProperty[] Properties
        {
            get { return properties; }
        }

        protected override ConfigurableBase.ConfigurableProperty[] PropertyList
        {
            get { return properties; }
        }
    }
}
