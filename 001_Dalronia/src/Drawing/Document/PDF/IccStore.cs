using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Dalronia.Drawing.Document.PDF
{
    /// <summary>
    /// ICC profile store.
    /// </summary>
    internal class IccStore
    {
        /// <summary>
        /// Default store.
        /// </summary>
        internal static IccStore Default = new IccStore(true);

        /// <summary>
        /// The specialized registries.
        /// </summary>
        internal readonly ArrayList registries = new ArrayList();

        /// <summary>
        /// The registries hashed by name.
        /// </summary>
        internal readonly Hashtable registryByName = new Hashtable();

        /// <summary>
        /// The index of profile names.
        /// </summary>
        internal readonly Hashtable profilesByName = new Hashtable();

        /// <summary>
        /// Private constructor.
        /// </summary>
        /// <param name="loadDefaults">True for default constructor.</param>
        private IccStore(bool loadDefaults)
            : this()
        {
            if (loadDefaults)
            {
                Load();
            }
        }

        /// <summary>
        /// Creates a new instance of the IccStore class.
        /// </summary>
        public IccStore()
        {
        }

        /// <summary>
        /// Loads default profile set.
        /// </summary>
        public void Load()
        {
            // Every manifest resource whose name ends in "ICCStore.xml" is loaded in turn; later
            // ones fill only the fields the earlier ones left empty, since overwrite is false.
            foreach (string resourceName in Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {
                if (resourceName.EndsWith("ICCStore.xml"))
                {
                    Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);

                    try
                    {
                        XmlTextReader xmlReader = new XmlTextReader(stream);
                        // With no resolver set, no external DTDs or entities are fetched while the
                        // resource is parsed.
                        xmlReader.XmlResolver = null;
                        ReadXml(xmlReader, false);
                    }
                    finally
                    {
                        if (stream != null)
                        {
                            stream.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether specified string is null or empty.
        /// </summary>
        /// <param name="value">String to check.</param>
        /// <returns>True if the string is empty.</returns>
        private static bool IsEmpty(string value)
        {
            return value == null || value.Length == 0;
        }

        #region Xml loading methods

        /// <summary>
        /// Loads registry factories from the settings document.
        /// </summary>
        /// <param name="reader">Reader in definitions xml.</param>
        /// <param name="overwrite">True options overwrites current store settings.</param>
        public bool ReadXml(XmlReader reader, bool overwrite)
        {
            // Moves past the declaration, comments and whitespace to the root element; a document
            // that has none throws.
            while (reader.NodeType != XmlNodeType.Element)
            {
                if (!reader.Read())
                {
                    throw new Exception("Empty xml for ICC store.");
                }
            }

            if (reader.LocalName != "icc-store")
            {
                throw new Exception("Invalid root element in ICC store.");
            }

            // Each child reader returns whether the stream has more nodes after its own end
            // element, which drives this loop, so the reader is never advanced twice.
            for (bool more = reader.Read(); more; )
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.LocalName == "icc-registry")
                        {
                            string registryName = reader.GetAttribute("name");

                            if (registryName != null && registryName.Length > 0)
                            {
                                // A registry name seen again merges into the existing registry
                                // instead of making a second one.
                                IccRegistry registry = registryByName[registryName] as IccRegistry;

                                if (registry == null)
                                {
                                    registries.Add(registryByName[registryName] = registry = new IccRegistry(registryName, this));
                                }

                                more = reader.IsEmptyElement ? reader.Read() : registry.ReadXml(reader, overwrite);
                                break;
                            }
                        }

                        // Unknown or unnamed elements are skipped whole so their children are not
                        // read as entries. Skip already lands on the next node, so no Read follows
                        // it.
                        if (!reader.IsEmptyElement)
                        {
                            reader.Skip();
                            more = !reader.EOF;
                        }
                        else
                        {
                            more = reader.Read();
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // The root end element closes the store; the value tells the caller
                        // whether more nodes follow.
                        return reader.Read();
                    default:
                        more = reader.Read();
                        break;
                }
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Creates a deep copy of this store.
        /// </summary>
        /// <returns>Deep copy of this store.</returns>
        public IccStore Clone()
        {
            // The copy's indexes are rebuilt from the cloned objects, so no entry in the copy
            // refers back to this store.
            IccStore copy = new IccStore();

            foreach (IccRegistry registry in registries)
            {
                IccRegistry registryCopy = registry.Clone(copy);
                copy.registries.Add(registryCopy);
                copy.registryByName[registryCopy.Name] = registryCopy;
            }

            return copy;
        }

        #region Registry description

        /// <summary>
        /// Represents a registry of profiles in this store.
        /// </summary>
        public class IccRegistry
        {
            #region Private fields

            /// <summary>
            /// Name of the registry.
            /// </summary>
            private readonly string name;

            /// <summary>
            /// The owner store.
            /// </summary>
            internal readonly IccStore store;

            /// <summary>
            /// All profiles in this registry.
            /// </summary>
            internal readonly ArrayList profiles = new ArrayList();

            /// <summary>
            /// All profiles hashed by id.
            /// </summary>
            internal readonly Hashtable profileById = new Hashtable();

            #endregion

            #region Construction

            /// <summary>
            /// Creates a new instance of the IccRegistry class.
            /// </summary>
            /// <param name="name">The registry name.</param>
            /// <param name="store">The owner store.</param>
            public IccRegistry(string name, IccStore store)
            {
                this.name = name;
                this.store = store;
            }

            #endregion

            /// <summary>
            /// Gets registry name.
            /// </summary>
            public string Name
            {
                get
                {
                    return name;
                }
            }

            #region Regisry factory constructor

            /// <summary>
            /// Loads profiles from xml.
            /// </summary>
            /// <param name="reader">Xml reader to load profiles from.</param>
            /// <param name="overwrite">True if existing profile definitions should be overwritten.</param>
            internal bool ReadXml(XmlReader reader, bool overwrite)
            {
                for (bool more = reader.Read(); more; )
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:

                            if (reader.LocalName == "icc-profile")
                            {
                                string profileId = reader.GetAttribute("id");

                                if (profileId != null && profileId.Length > 0)
                                {
                                    // A repeated id updates the same entry, and the overwrite flag
                                    // decides whether its fields change.
                                    IccProfileEntry entry = profileById[profileId] as IccProfileEntry;

                                    if (entry == null)
                                    {
                                        profiles.Add(profileById[profileId] = entry = new IccProfileEntry(profileId, this));
                                    }

                                    more = reader.IsEmptyElement ? reader.Read() : entry.ReadXml(reader, overwrite);
                                    break;
                                }
                            }

                            if (!reader.IsEmptyElement)
                            {
                                reader.Skip();
                                more = !reader.EOF;
                            }
                            else
                            {
                                more = reader.Read();
                            }
                            break;
                        case XmlNodeType.EndElement:
                            return reader.Read();
                        default:
                            more = reader.Read();
                            break;
                    }
                }

                return false;
            }

            #endregion

            /// <summary>
            /// Creates a deep copy of the registry.
            /// </summary>
            /// <returns>Deep copy of the registry.</returns>
            public IccRegistry Clone(IccStore owner)
            {
                IccRegistry copy = new IccRegistry(name, owner);

                foreach (IccProfileEntry entry in profiles)
                {
                    IccProfileEntry entryCopy = entry.Clone(copy);
                    copy.profiles.Add(entryCopy);
                    copy.profileById[entryCopy.Id] = entryCopy;
                }

                return copy;
            }
        }

        #endregion

        #region Profile description

        /// <summary>
        /// Describes a concrete profile within specialized registry.
        /// </summary>
        public class IccProfileEntry
        {
            #region Fields

            /// <summary>
            /// Profile id.
            /// </summary>
            private readonly string id;

            /// <summary>
            /// Profile name.
            /// </summary>
            internal string name;

            /// <summary>
            /// Profile description.
            /// </summary>
            internal string description;

            /// <summary>
            /// Current registry.
            /// </summary>
            internal readonly IccRegistry registry;

            /// <summary>
            /// Profile model.
            /// </summary>
            internal string model;

            #endregion

            #region Construction

            /// <summary>
            /// Creates a new instance of the IccProfileEntry class.
            /// </summary>
            /// <param name="id">Profile id.</param>
            /// <param name="registry">Owner registry.</param>
            public IccProfileEntry(string id, IccRegistry registry)
            {
                this.id = id;
                this.registry = registry;
            }

            #endregion

            #region Public methods

            /// <summary>
            /// Gets profile id.
            /// </summary>
            public string Id
            {
                get
                {
                    return id;
                }
            }

            #region Xml loading methods

            /// <summary>
            /// Loads profile description from the specified xml reader.
            /// </summary>
            /// <param name="reader">Xml reader to load profile description from.</param>
            /// <param name="overwrite">True if overwrite current definition.</param>
            internal bool ReadXml(XmlReader reader, bool overwrite)
            {
                for (bool more = reader.Read(); more; )
                {
                    string oldName;
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            bool handled = false;

                            switch (reader.LocalName)
                            {
                                case "name":
                                    oldName = name;

                                    // A field is replaced only when overwrite is set or it is
                                    // still empty; empty elements never clear a value.
                                    if ((overwrite || IsEmpty(name)) && !reader.IsEmptyElement)
                                    {
                                        name = reader.ReadString();

                                        // The store-wide name index is updated together with the
                                        // name, so a renamed profile is never found under its old
                                        // name. Names are unique across all registries, and the
                                        // most recent entry with a name wins.
                                        if (!IsEmpty(oldName))
                                        {
                                            registry.store.profilesByName.Remove(oldName);
                                        }

                                        if (!IsEmpty(name))
                                        {
                                            registry.store.profilesByName[name] = this;
                                        }

                                        handled = true;
                                    }

                                    break;
                                case "description":

                                    if ((overwrite || IsEmpty(description)) && !reader.IsEmptyElement)
                                    {
                                        description = reader.ReadString();
                                        handled = true;
                                    }

                                    break;
                                case "model":

                                    if ((overwrite || IsEmpty(model)) && !reader.IsEmptyElement)
                                    {
                                        model = reader.ReadString();
                                        handled = true;
                                    }

                                    break;
                            }

                            // ReadString has already consumed the handled element's content; only
                            // unhandled non-empty elements need Skip.
                            if (!handled && !reader.IsEmptyElement)
                            {
                                reader.Skip();
                                more = !reader.EOF;
                            }
                            else
                            {
                                more = reader.Read();
                            }
                            break;
                        case XmlNodeType.EndElement:
                            return reader.Read();
                        default:
                            more = reader.Read();
                            break;
                    }
                }

                return false;
            }

            #endregion

            /// <summary>
            /// Creates a deep copy of the profile description.
            /// </summary>
            /// <returns>Deep copy of the profile description.</returns>
            public IccProfileEntry Clone(IccRegistry owner)
            {
                IccProfileEntry copy = new IccProfileEntry(id, owner);
                copy.name = name;
                copy.description = description;
                copy.model = model;

                // The copy is indexed in the owner registry's store, so the registry must already
                // belong to the target store before entries are cloned.
                if (!IsEmpty(copy.name))
                {
                    owner.store.profilesByName[copy.name] = copy;
                }

                return copy;
            }

            #endregion
        }

        #endregion
    }
}
