/*
 * Carries what visibility checks read: a content configuration, a usage kind, and a map from each
 * group to a stored visibility flag. The parameterless constructor supplies a fresh default
 * configuration.
 */
using System.Xml.Serialization;
using Dalronia.Collections;

namespace Dalronia.Drawing.OptionalContent {
	public sealed class VisibilityContext {
		internal ContentGroup config;
		private UsageKind state;
		private TagMap<OptionalContentGroup, bool> visibilityCache = new TagMap<OptionalContentGroup, bool>();

		public VisibilityContext() {
			this.config = new ContentGroup();
		}

		public VisibilityContext(ContentGroup config) {
			this.config = config;
		}

		public TagMap<OptionalContentGroup, bool> VisibilityCache {
			get { return visibilityCache; }
		}

		public UsageKind State {
			get { return state; }
			set { state = value; }
		}

	}
}
