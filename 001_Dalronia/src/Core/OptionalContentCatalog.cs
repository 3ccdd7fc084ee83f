/*
 * Wraps a PDF dictionary of optional content data and exposes its "OCGs" array, "D" default
 * configuration and "Configs" array as wrapper objects that are built on first read and cached.
 * The OCGs and D getters add an empty entry to the dictionary if it is missing. The Configs getter
 * returns null when its entry is missing. Of the setters, only DefaultConfig also writes into the
 * dictionary.
 */
namespace Dalronia.Core
{
    internal class OptionalContentCatalog
    {
        protected PdfDirectObject catalog;
        private OptionalContentGroupList optionalContentGroups;
        private OptionalContentConfig defaultConfig;
        private OptionalContentConfigList configs;

        public static OptionalContentCatalog Create()
        {
            // Both entries are seeded up front, so a new catalog already has what the getters
            // would otherwise add on first read.
            PdfDictionary @as = PdfObjectFactory.CreateDictionary();
            @as["OCGs"] = (PdfBaseObject)PdfObjectFactory.CreateArray();
            @as["D"] = (PdfBaseObject)PdfObjectFactory.CreateDictionary();
            return new OptionalContentCatalog(@as);
        }

        public PdfDirectObject Root
        {
            get
            {
                return catalog;
            }
        }

        public PdfDictionary Dictionary
        {
            get
            {
                // The cast assumes the root is a dictionary, and every lazy getter depends on it.
                return (PdfDictionary)(object)catalog;
            }
        }

        public OptionalContentCatalog(PdfDirectObject root)
        {
            catalog = root;
        }

        public OptionalContentGroupList OptionalContentGroups
        {
            get
            {
                if (optionalContentGroups == null)
                {
                    if (!Dictionary.ContainsKey("OCGs"))
                    {
                        Dictionary["OCGs"] = (PdfBaseObject)PdfObjectFactory.CreateArray();
                    }
                    optionalContentGroups = new OptionalContentGroupList(Dictionary, "OCGs", false);
                }
                return optionalContentGroups;
            }
            set
            {
                // Only the cached wrapper changes, and the "OCGs" entry stays as it was. Setting
                // null makes the next read rebuild a wrapper over that entry.
                optionalContentGroups = value;
            }
        }

        public OptionalContentConfig DefaultConfig
        {
            get
            {
                if (defaultConfig == null)
                {
                    if (!Dictionary.ContainsKey("D"))
                    {
                        Dictionary["D"] = (PdfBaseObject)PdfObjectFactory.CreateDictionary();
                    }
                    defaultConfig = new OptionalContentConfig(Dictionary["D"].Root);
                }
                return defaultConfig;
            }
            set
            {
                defaultConfig = value;
                // A null value clears the cache but keeps the old "D" entry, so the next read
                // wraps it again.
                if (value != null)
                {
                    Dictionary["D"] = (PdfBaseObject)defaultConfig.Root;
                }
            }
        }

        public OptionalContentConfigList Configs
        {
            get
            {
                if (configs != null)
                {
                    return configs;
                }

                // Nothing is created here, and configs stays null, so every later read checks the
                // dictionary again until the entry exists.
                PdfBaseObject @as = Dictionary["Configs"];
                if (@as == null)
                {
                    return null;
                }

                configs = new OptionalContentConfigList(Dictionary, "Configs", false);
                return configs;
            }
            set
            {
                configs = value;
            }
        }
    }
}
