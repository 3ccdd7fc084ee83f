/*
 * Maps each PageSetting key to one ConfigSection and lets callers add, look up and enumerate the
 * sections; storage and duplicate-key behaviour come from the wrapped ChainedDictionary.
 */
using System.Collections;
using System.Collections.Generic;
using Dalronia.Publisher.Configuration;
using Dalronia.Collections;

namespace Dalronia.Configuration
{
    public class SettingsCollection : IEnumerable<ConfigSection>
    {
        private readonly ChainedDictionary<PageSetting, ConfigSection> configurations =
            new ChainedDictionary<PageSetting, ConfigSection>(10);

        public ConfigSection this[PageSetting bitMaps]
        {
            get { return configurations[bitMaps]; }
        }

        public void Add(PageSetting bitMaps, ConfigSection configuration)
        {
            configurations.Add(bitMaps, configuration);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<ConfigSection> GetEnumerator()
        {
            // Enumeration yields only the stored sections, not their keys, in whatever order the
            // dictionary's Values gives.
            return configurations.Values.GetEnumerator();
        }
    }
}
