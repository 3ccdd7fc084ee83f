/*
 * Bundles the drawing settings a renderer uses with a per-source flag table and a visibility
 * target that callers set and read. The parameterless constructor supplies fresh default settings;
 * the other keeps the instance it is given.
 */
using System;
using Dalronia.Collections;

namespace Dalronia.Drawing
{
	namespace Rendering
	{
		public class DrawingOptions
		{
			internal DrawingSettings options;

			private VisibilityTarget context;
			private ChainedDictionary<TreeSource, Boolean> flags = new ChainedDictionary<TreeSource, Boolean>();

			public DrawingOptions()
			{
				this.options = new DrawingSettings();
			}

			public DrawingOptions(DrawingSettings options)
			{
				this.options = options;
			}

			public ChainedDictionary<TreeSource, Boolean> Flags { get { return this.flags; } }
			public VisibilityTarget Context { get { return this.context; } set { this.context = value; } }
		}
	}
}
