using System;

namespace Dalronia.Drawing.OptionalContent
{
	/// <summary>
	/// An optional content group (a PDF layer): its name, its usage settings (creator, language,
	/// export, zoom, print, view, user), and its visibility while a page is rendered. Groups of
	/// one document are equal when their name and id are equal.
	/// </summary>
	public sealed class OptionalContentGroup : IVisibilityFilter, IEquatable<OptionalContentGroup>
	{
		private readonly string name;
		private readonly object id;
		private readonly object document;

		private ViewMode intent = ViewMode.View;
		private string creator;
		private string contentType;
		private string language;
		private bool exportable = true;
		private float minZoom;
		private float maxZoom = float.PositiveInfinity;
		private string printSubtype;
		private bool printable = true;
		private bool visible = true;
		private string user;
		private NameKind userType = NameKind.Ind;

		/// <summary>
		/// A group of <paramref name="document"/> (the document being written, or read from a PDF);
		/// a null id is given by the caller's registry.
		/// </summary>
		public OptionalContentGroup(string name, object id, object document)
		{
			this.name = name;
			this.id = id;
			this.document = document;
		}

		/// <summary>The name shown for the group in a viewer's layer list.</summary>
		public string Name
		{
			get { return name; }
		}

		public object Id
		{
			get { return id; }
		}

		/// <summary>/Intent: View (the default) or Design; All when both are given.</summary>
		public ViewMode Intent
		{
			get { return intent; }
			set { intent = value; }
		}

		/// <summary>/CreatorInfo /Creator: the application that made the group.</summary>
		public string Creator
		{
			get { return creator; }
			set { creator = value; }
		}

		/// <summary>/CreatorInfo /Subtype: the kind of content (Artwork, Technical ...).</summary>
		public string ContentType
		{
			get { return contentType; }
			set { contentType = value; }
		}

		/// <summary>/Language /Lang.</summary>
		public string Language
		{
			get { return language; }
			set { language = value; }
		}

		/// <summary>/Export /ExportState: false when the group is left out of exported documents.</summary>
		public bool Exportable
		{
			get { return exportable; }
			set { exportable = value; }
		}

		/// <summary>/Zoom /min: the smallest magnification the group shows at; 0 when unset.</summary>
		public float MinZoom
		{
			get { return minZoom; }
			set { minZoom = value; }
		}

		/// <summary>/Zoom /max: the magnification from which the group hides; infinity when unset.</summary>
		public float MaxZoom
		{
			get { return maxZoom; }
			set { maxZoom = value; }
		}

		/// <summary>/Print /Subtype (Trapping, PrintersMarks, Watermark).</summary>
		public string PrintSubtype
		{
			get { return printSubtype; }
			set { printSubtype = value; }
		}

		/// <summary>/Print /PrintState: false when the group is not printed.</summary>
		public bool Printable
		{
			get { return printable; }
			set { printable = value; }
		}

		/// <summary>/View /ViewState: the group's own state on screen.</summary>
		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		/// <summary>/User /Name: the person or organisation the group is meant for.</summary>
		public string User
		{
			get { return user; }
			set { user = value; }
		}

		/// <summary>/User /Type: Ind, Ttl or Org.</summary>
		public NameKind UserType
		{
			get { return userType; }
			set { userType = value; }
		}

		/// <summary>
		/// Whether the group's content is drawn in the context: the context's configuration
		/// decides the state (a group it lists ON or OFF, else its base state, else the group's own
		/// view state), and a group that is not printable or not exportable is hidden while
		/// printing or exporting. The answer is kept in the context's cache.
		/// </summary>
		bool IVisibilityFilter.Visible(VisibilityContext context)
		{
			bool result;
			if (context.VisibilityCache.TryGetValue(this, out result))
			{
				return result;
			}
			ContentGroup config = context.config;
			if (config == null || config.States == null || !config.States.TryGetValue(this, out result))
			{
				result = config != null && config.BaseState.HasValue ? config.BaseState.Value : visible;
			}
			if (result && context.State == UsageKind.Print && !printable)
			{
				result = false;
			}
			if (result && context.State == UsageKind.Export && !exportable)
			{
				result = false;
			}
			context.VisibilityCache[this] = result;
			return result;
		}

		public bool Equals(OptionalContentGroup other)
		{
			return other != null && name == other.name && object.Equals(id, other.id);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as OptionalContentGroup);
		}

		public override int GetHashCode()
		{
			return (name == null ? 0 : name.GetHashCode()) ^ (id == null ? 0 : id.GetHashCode());
		}

		public override string ToString()
		{
			return name;
		}
	}
}
