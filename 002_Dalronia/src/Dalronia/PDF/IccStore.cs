/*
 * Loads a catalogue of ICC profile descriptions from XML into three levels: a store holding
 * registries, each registry holding profiles, and one store-wide table mapping profile names to
 * profiles. Each ReadXml level reads its element's children, hands the nested elements it knows to
 * the level below and skips unknown ones. It returns once it has read past its own end tag,
 * reporting whether input remains. Reading several sources into the same store merges them, and
 * overwrite decides whether profile fields already set are replaced. Default is built from
 * embedded resources, and Clone makes a deep copy.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Dalronia.Pdf
{
    public class IccStore
    {
        /// <summary>
        /// Registries in the order first read; RegistriesByName holds the same objects for lookup
        /// by name.
        /// </summary>
        internal readonly ArrayList Registries2 = new ArrayList();
        internal readonly Hashtable RegistriesByName = new Hashtable();
        /// <summary>
        /// Maps profile names to profiles across all registries and is kept current by
        /// IccProfile.ReadXml and IccProfile.Clone. A later profile with the same name replaces the
        /// earlier entry.
        /// </summary>
        internal readonly Hashtable ProfilesByName = new Hashtable();

        private IccStore(bool load)
        {
            if (load)
            {
                LoadResources();
            }
        }

        public IccStore()
        {
        }

        /// <summary>
        /// Reads every embedded resource whose name ends with ICCStore.xml without overwriting, so
        /// the first resource to set a field keeps it. XmlResolver is set to null so that no
        /// external resources are fetched while parsing.
        /// </summary>
        public void LoadResources()
        {
            foreach (string resourceName in Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {
                if (resourceName.EndsWith("ICCStore.xml"))
                {
                    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                    {
                        XmlTextReader reader = new XmlTextReader(stream);
                        reader.XmlResolver = null;
                        ReadXml(reader, false);
                    }
                }
            }
        }

        private static bool IsNullOrEmpty(string value)
        {
            return value == null || value.Length == 0;
        }

        /// <summary>
        /// Advances to the first element, which must be icc-store, and throws when there is no
        /// element or the name differs. Returns true if input remains after the root's end tag, and
        /// false if the reader ran out first.
        /// </summary>
        public bool ReadXml(XmlReader reader, bool overwrite)
        {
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
            bool more = reader.Read();
            while (more)
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.LocalName == "icc-registry")
                        {
                            string name = reader.GetAttribute("name");
                            if (name != null && name.Length > 0)
                            {
                                // A registry name already seen is reused, so a second source adds
                                // to that registry instead of creating another; a registry without
                                // a name is skipped like an unknown element.
                                IccRegistry registry = RegistriesByName[name] as IccRegistry;
                                if (registry == null)
                                {
                                    RegistriesByName[name] = registry = new IccRegistry(name, this);
                                    Registries2.Add(registry);
                                }
                                // An empty registry element has no children and no end tag, so
                                // Read passes it instead of IccRegistry.ReadXml, which would look
                                // for an end tag.
                                more = reader.IsEmptyElement ? reader.Read() : registry.ReadXml(reader, overwrite);
                                break;
                            }
                        }
                        // Skip already lands on the node after a non-empty element; an empty
                        // element is passed with Read.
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
                        // This end tag is the root's own, and reading past it hands control back
                        // to the caller.
                        return reader.Read();
                    default:
                        more = reader.Read();
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies registries and profiles into a new store; each profile's Clone fills the copy's
        /// ProfilesByName, so the copy shares no tables with this store.
        /// </summary>
        public IccStore Clone()
        {
            IccStore copy = new IccStore();
            IccRegistry registryCopy;
            foreach (IccRegistry registry in Registries2)
            {
                registryCopy = registry.Clone(copy);
                copy.Registries2.Add(registryCopy);
                copy.RegistriesByName[registryCopy.Name] = registryCopy;
            }
            return copy;
        }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public ArrayList Registries
        {
            get { return Registries2; }
        }

        /// <summary>
        /// Built from the embedded resources when the class is first used.
        /// </summary>
        internal static IccStore Default = new IccStore(true);

        public class IccRegistry
        {
            private readonly string name;
            internal readonly IccStore store;
            internal readonly ArrayList profiles = new ArrayList();
            internal readonly Hashtable profilesById = new Hashtable();

            public IccRegistry(string name, IccStore store)
            {
                this.name = name;
                this.store = store;
            }

            public string Name
            {
                get { return name; }
            }

            /// <summary>
            /// Expects the reader on the registry's start tag. It reads the children the way the
            /// store reads registries, keyed here by profile id, and returns after passing the
            /// registry's end tag.
            /// </summary>
            internal bool ReadXml(XmlReader reader, bool overwrite)
            {
                bool more = reader.Read();
                while (more)
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (reader.LocalName == "icc-profile")
                            {
                                string id = reader.GetAttribute("id");
                                if (id != null && id.Length > 0)
                                {
                                    // Profiles are matched by id, so a second source adds to an
                                    // existing profile; a profile without an id is skipped.
                                    IccProfile profile = profilesById[id] as IccProfile;
                                    if (profile == null)
                                    {
                                        profilesById[id] = profile = new IccProfile(id, this);
                                        profiles.Add(profile);
                                    }
                                    more = reader.IsEmptyElement ? reader.Read() : profile.ReadXml(reader, overwrite);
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

            public IccRegistry Clone(IccStore newStore)
            {
                IccRegistry copy = new IccRegistry(name, newStore);
                IccProfile profileCopy;
                foreach (IccProfile profile in profiles)
                {
                    profileCopy = profile.Clone(copy);
                    copy.profiles.Add(profileCopy);
                    copy.profilesById[profileCopy.Id] = profileCopy;
                }
                return copy;
            }

            public ArrayList Profiles
            {
                get { return profiles; }
            }
        }

        public class IccProfile
        {
            private readonly string id;
            internal string profileName;
            internal string description;
            internal readonly IccRegistry registry;
            internal string model;

            public IccProfile(string id, IccRegistry registry)
            {
                this.id = id;
                this.registry = registry;
            }

            public string Id
            {
                get { return id; }
            }

            public string Name
            {
                get { return profileName; }
            }

            /// <summary>
            /// Reads name, description and model, taking each one only when overwrite is set or the
            /// field is still empty, and never from an empty element. Any other child, or one not
            /// taken, is skipped whole.
            /// </summary>
            internal bool ReadXml(XmlReader reader, bool overwrite)
            {
                bool more = reader.Read();
                while (more)
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            bool handled = false;
                            switch (reader.LocalName)
                            {
                                case "name":
                                    if ((overwrite || IsNullOrEmpty(profileName)) && !reader.IsEmptyElement)
                                    {
                                        string oldName = profileName;
                                        profileName = reader.ReadString();
                                        // When the name changes, the old name leaves the store
                                        // table and the new one is added, so ProfilesByName never
                                        // keeps this profile under a stale name.
                                        if (!IsNullOrEmpty(oldName))
                                        {
                                            registry.store.ProfilesByName.Remove(oldName);
                                        }
                                        if (!IsNullOrEmpty(profileName))
                                        {
                                            registry.store.ProfilesByName[profileName] = this;
                                        }
                                        handled = true;
                                    }
                                    break;
                                case "description":
                                    if ((overwrite || IsNullOrEmpty(description)) && !reader.IsEmptyElement)
                                    {
                                        description = reader.ReadString();
                                        handled = true;
                                    }
                                    break;
                                case "model":
                                    if ((overwrite || IsNullOrEmpty(model)) && !reader.IsEmptyElement)
                                    {
                                        model = reader.ReadString();
                                        handled = true;
                                    }
                                    break;
                            }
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

            /// <summary>
            /// Copies the fields and registers the name in the store of newRegistry, so that
            /// registry must already belong to its new store.
            /// </summary>
            public IccProfile Clone(IccRegistry newRegistry)
            {
                IccProfile copy = new IccProfile(id, newRegistry);
                copy.profileName = profileName;
                copy.description = description;
                copy.model = model;
                if (!IsNullOrEmpty(copy.profileName))
                {
                    newRegistry.store.ProfilesByName[copy.profileName] = copy;
                }
                return copy;
            }
        }
    }
}
