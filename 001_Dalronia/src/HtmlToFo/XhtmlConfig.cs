/*
 * Holds the XHTML-to-FO converter settings as a ConfigNode: the bookmarks flag and the CSS media
 * type round-trip through an "xhtml" section in Load and Save. The page setup passed to either
 * constructor is only assigned there, and is exposed through GetChild("page") and Page. GetChild
 * answers "xhtml" with this same object, so a caller holding only a ConfigNode can reach these
 * settings by name. Charset, PageSize and AllowExternalLinks are public fields that Load and Save
 * leave untouched.
 */
using Dalronia.HtmlToFo;
using Dalronia.Core;
using Dalronia.Drawing.Document;

namespace Dalronia.HtmlToFo
{
    using System;
    using System.ComponentModel;

    internal class XhtmlConfig: Dalronia.Core.ConfigNode
    {
        private PageSetup page;

        public bool AllowExternalLinks = false;

        private bool addBookmarks = true;
        private string mediaType = "screen";

        public string Charset = "iso-8859-1";
        public string PageSize = "A4";
		
		public XhtmlConfig(PageSetup/*!*/ page)
		{
			this.page = page;
		}
		
		public XhtmlConfig(PageSetup/*!*/ page, XhtmlConfig initialConfig)
		{
			this.page = page;
			// The second constructor differs from the first only in storing initialConfig in the
			// inherited Parent2.
			this.Parent2 = initialConfig;
		}
		
		public override ConfigNode GetChild(string name)
		{
			// The match is exact and case-sensitive; any name other than "page" or "xhtml" gives
			// null.
			switch (name)
			{
			case "page":
			    return this.page;
			case "xhtml":
				return this;
			}
			return null;
		}

        protected override void Load(ConfigNode.ConfigElement element)
        {
            // The false argument is passed through unchanged; when no "xhtml" section comes back,
            // both fields keep their current values.
            ConfigNode.ConfigElement section = element.GetSection("xhtml", false);
            if (section != null)
            {
                string value = section["bookmarks"];
                if (value != null && value.Length > 0)
                {
                    try
                    {
                        // If Parse2 throws, the exception is swallowed and addBookmarks keeps its
                        // previous value.
                        addBookmarks = UnitConverter.Parse2(value);
                    }
                    catch
                    {
                    }
                }
                value = section["media"];
                if (value != null && value.Length > 0)
                {
                    try
                    {
                        // Any non-empty string is stored here, because the field is assigned
                        // directly and not through the MediaType setter, which accepts only
                        // "screen" or "print".
                        mediaType = value;
                    }
                    catch
                    {
                    }
                }
            }
        }

        protected override void Save(Dalronia.Core.ConfigNode.ConfigElement element)
        {
            // Both keys are written as strings, with the flag formatted by UnitConverter.ToString,
            // into the same section that Load reads back.
            element.GetOrAddSection("xhtml").GetOrAddProperty("bookmarks").Value = UnitConverter.ToString(addBookmarks);
            element.GetOrAddSection("xhtml").GetOrAddProperty("media").Value = mediaType;
        }

        #region XHTML

        /// <summary>
        /// Determines whether to add bookmarks to a PDF document.
        /// </summary>
        [System.ComponentModel.Description("Add bookmarks to PDF")]
        [DynamicTypeDescriptor.DisplayName("Add Bookmarks")]
        [System.ComponentModel.Category("XHTML Options")]
		[DynamicTypeDescriptor.XmlProperty(Key = "bookmarks", Type = DynamicTypeDescriptor.PropertyKind.Boolean)]
        public bool AddBookmarks
        {
            get { return addBookmarks; }
            set { addBookmarks = value; }
        }

        /// <summary>
        /// CSS media type for XHTML.
        /// </summary>
        [System.ComponentModel.Description("Media type for XHTML")]
		[DynamicTypeDescriptor.DisplayName("CSS Media Type")]
		[System.ComponentModel.Category("XHTML Options")]
		[DynamicTypeDescriptor.AutoRefresh(true)]
		[DynamicTypeDescriptor.XmlProperty(Key = "media", Type = DynamicTypeDescriptor.PropertyKind.Enum)]
		[DynamicTypeDescriptor.Values("screen", 0)]
		[DynamicTypeDescriptor.Values("print", 1)]
		public string MediaType
		{
			get { return mediaType; }
            set
            {
                // Comparison is exact: "Print" or null reaches the default branch and throws
                // ArgumentException, leaving the old value in place.
                switch (value)
                {
                case "screen":
                   case "print":
                       mediaType = value;
                       break;
                   default:
                       throw new ArgumentException("Unrecognized media-type");
                }
            }
        }
		
        #endregion


		
		[System.ComponentModel.Browsable(false)]
		public PageSetup/*!*/ Page
		{
			get { return this.page; }
		}
    }
}
