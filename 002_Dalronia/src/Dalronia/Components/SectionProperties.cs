/*
 * Holds a section's page settings (title page flag, portrait orientation, numbering restart and
 * width) read from the child elements of an XML node. The internal constructor scans the package
 * for the first part whose content type is settings and loads that part's XML. The public
 * constructor loads a given node with a supplied name table. Load picks each setting by the
 * numeric name id of a child element. Width is kept in twentieths of a point, and WidthPoints
 * converts it.
 */
using System.Collections;
using Dalronia.Packaging;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Components
{
    using PackageModel = Dalronia.Packaging.OpcPackage;
    using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
    /// <summary>
    /// Page settings of a section.
    /// </summary>
    public class SectionProperties
    {
        private bool hasTitlePage;
        private bool isPortrait;
        private ComponentGroup names;
        /// <summary>
        /// Null means no restart element was seen; Load only ever sets this to true, and only the
        /// setter can make it false.
        /// </summary>
        private bool? restartNumbering = null;
        /// <summary>
        /// Default used when no width element is loaded: 720 / 20 gives a WidthPoints of 36.
        /// </summary>
        private double width = 720d;

        internal SectionProperties(PackageModel package)
        {
            IXmlNode root = null;
            ContentType type;
            // Stops at the first settings part found; if there is none, root stays null, Load is
            // skipped and every field keeps its default.
            foreach (DictionaryEntry entry in package)
            {
                type = ((PackagePart)entry.Value).Type;
                if (type == ContentType.WordprocessingContentTypes.Settings)
                {
                    root = ((PackagePart)entry.Value).XmlDocument;
                    break;
                }
            }
            // Must be set before Load, because Load reads names.Val and names.Width.
            names = package.Names;
            if (root != null)
            {
                Load(root);
            }
        }

        public SectionProperties(IXmlNode root, ComponentGroup nameTable)
        {
            names = nameTable;
            Load(root);
        }

        /// <summary>
        /// Leaves names null and every setting at its default.
        /// </summary>
        public SectionProperties()
        {
        }

        private void Load(IXmlNode root)
        {
            foreach (IXmlNode node in root.Children)
            {
                // Children with other ids are ignored; a later matching child overwrites a value
                // set by an earlier one.
                switch (node.Name.LocalName.Id)
                {
                    case 1230:
                        restartNumbering = true;
                        break;
                    case 984:
                        hasTitlePage = true;
                        break;
                    case 1123:
                        // Portrait when the val attribute is absent or its Type is 4; any other
                        // type gives false.
                        isPortrait = node.Attributes[names.Val] == null || node.Attributes[names.Val].Type == 4;
                        break;
                    case 1041:
                        // If the width attribute is absent, the cast yields null and reading Value
                        // throws.
                        width = ((LengthValue)node.Attributes[names.Width]).Value;
                        break;
                }
            }
        }

        public bool HasTitlePage
        {
            get { return hasTitlePage; }
            set { hasTitlePage = value; }
        }

        public bool IsPortrait
        {
            get { return isPortrait; }
        }

        public bool? RestartNumbering
        {
            get { return restartNumbering; }
            set { restartNumbering = value; }
        }

        /// <summary>
        /// Width in points.
        /// </summary>
        public double WidthPoints
        {
            get { return width / 20d; }
        }
    }
}
