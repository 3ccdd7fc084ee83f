/*
 * Holds the settings of one optional content group: display name, creator, content type, intent
 * and initial visibility. It also keeps internal collections keyed by OptionalContentGroup for
 * states and usages, plus radio groups, auto states, a locked set and an ordering tree. Every
 * property is a plain get/set over its field with no validation or change notification.
 */
using Dalronia.Collections;
using Dalronia.Publisher.Rendering.Collections;

namespace Dalronia.Drawing.OptionalContent
{
	public class ContentGroup
	{
		private string creator;
		
		/// <summary>
		/// The name of the application that created this optional content group.
		/// </summary>
		public string Creator
		{
			get
			{
				return creator;
			}
			set
			{
				creator = value;
				
			}

		}
		private string contentType;
		
		/// <summary>
		/// PDF 1.6
		/// An indication of the kind of content controlled by the group; for example,
		/// /Graphic, /Image, /Text.
		/// </summary>
		public string ContentType
		{
			get
			{
				return contentType;
			}
			set
			{
				contentType = value;
				
			}
		}

		private string name;
		/// <summary>
		/// The name of the optional content group, suitable for presentation in a user
		/// interface.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
				
			}

		}

		
		/// <summary>
		/// New groups start with View intent.
		/// </summary>
		private ViewMode intent = ViewMode.View;
		/// <summary>
		/// (Optional) A set of intent names that define the visibility state for this
		/// group. Valid intent names are View and Design. When an optional content group
		/// is viewed, its visibility state shall be determined by its Usage dictionary.
		/// Whenever the view state changes, a decision is made whether to redisplay the
		/// content. If /Intent is set to the name /View, the group’s own visibility
		/// setting shall be taken into consideration. If Intent is set to the name
		/// /Design, the group’s own visibility setting shall be ignored, and
		/// substituted with the name /ON.
		/// If none of the IU groups has Intent set to /Design, all IU groups that are ON
		/// shall be read. Else, all IU groups with /Intent set to /Design shall be read.
		/// Default value: <see cref="ViewMode.View"/>.
		/// </summary>
		public ViewMode Intent
		{
			get
			{
				return intent;
			}
			set
			{
				intent = value;
				
			}
		}

		/// <summary>
		/// BaseState reads and writes this same internal field, which starts at true and stores
		/// null as given.
		/// </summary>
		internal bool? visible = true;
		/// <summary>
		/// A flag specifying whether to initially set the state of the optional content
		/// group to display its contents when the document is opened. A value of true
		/// (the default) shall cause the content controlled by this optional content
		/// group to be displayed. A value of false should cause the content controlled
		/// by this group to be hidden.
		/// </summary>
		public bool? BaseState
		{
			get
			{
				return visible;
			}
			set
			{
				visible = value;
				
			}

		}
		/// <summary>
		/// Maps each OptionalContentGroup to a bool flag and starts empty.
		/// </summary>
		internal Dalronia.Collections.TagMap<OptionalContentGroup, bool> States = new Dalronia.Collections.TagMap<OptionalContentGroup, bool>();

		/// <summary>
		/// Readonly and exposed through AutoStates without a setter, so callers fill this one
		/// instance rather than replace it.
		/// </summary>
		private readonly Set<OptionalContentState> members = new Set<OptionalContentState>();
		internal Set<OptionalContentState> AutoStates
		{
			get { return members; }
		}


		/// <summary>
		/// Unlike the other collections, this starts null until Locked is assigned.
		/// </summary>
		private Dalronia.Collections.Set<OptionalContentGroup> locked;
		public Dalronia.Collections.Set<OptionalContentGroup> Locked
		{
			get
			{
				return locked;
			}
			set
			{
				locked = value;
				
			}

		}
		internal Dalronia.Collections.TagMap<OptionalContentGroup, ContentUsageSet> usages = new Dalronia.Collections.TagMap<OptionalContentGroup, ContentUsageSet>();
		
		/// <summary>
		/// RadioGroups has a setter, so this set can be swapped for another instance.
		/// </summary>
		private Dalronia.Collections.Set<OptionalContentMembership> references = new Dalronia.Collections.Set<OptionalContentMembership>();
		internal Dalronia.Collections.Set<OptionalContentMembership> RadioGroups
		{
			get { return references;}
			set { references = value; }
		}

		/// <summary>
		/// Root of the ordering tree, created with an empty name and a null second argument; Order
		/// can replace it.
		/// </summary>
		private Dalronia.Drawing.Rendering.TreeNode2 order = new Dalronia.Drawing.Rendering.TreeNode2("", null);

		internal Dalronia.Drawing.Rendering.TreeNode2 Order
		{
			get { return order; }
			set { order = value; }
		}
	}
}
