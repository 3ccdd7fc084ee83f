/*
 * Holds the optional-content settings used while drawing: a configuration, a usage value and a map
 * from each optional content group to an on/off flag.
 */
using Dalronia.Pdf;

namespace Dalronia.Drawing.OptionalContent
{
    internal class OptionalContentState
    {
        internal OptionalContentConfiguration Configuration;

        private OptionalContentUsage usage;
        /// <summary>
        /// The map starts empty and is handed out by reference, so callers fill and change it
        /// directly.
        /// </summary>
        private Dalronia.Collections.KeyValueMap<OptionalContentGroup, bool> groupStates = new Dalronia.Collections.KeyValueMap<OptionalContentGroup, bool>();

        public OptionalContentState()
        {
            this.Configuration = new OptionalContentConfiguration();
        }

        public OptionalContentState(OptionalContentConfiguration configuration)
        {
            // The given configuration is stored as is, with no null check.
            this.Configuration = configuration;
        }

        public Dalronia.Collections.KeyValueMap<OptionalContentGroup, bool> GroupStates
        {
            get { return groupStates; }
        }

        public OptionalContentUsage Usage
        {
            get { return usage; }
            set { usage = value; }
        }
    }
}
